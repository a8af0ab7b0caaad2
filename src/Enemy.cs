using UnityEngine;

public class Enemy : MonoBehaviour
{
    public Transform playerTransform;
    public bool isChasing;
    public float chaseDistance;
    public float moveSpeed;
    private Vector3 spawnPos;

    public void ResetToSpawn(){ transform.position = spawnPos; }
    void Start()
    {
        // The spawn point is captured at Start, so ResetToSpawn returns the enemy to its scene
        // placement.
        spawnPos = transform.position;
    }
    void Update()
    {
        // start chasing only if is within distance
        if(Vector2.Distance(transform.position, playerTransform.position) < chaseDistance){
            isChasing = true;
        }
        else{
            isChasing = false;
        }
        if(isChasing){
            // Both checks run each frame, so an enemy exactly level in X stays still.
            if(transform.position.x > playerTransform.position.x){ // if is to the right
                transform.localScale = new Vector3(-1.3f, 1.3f, 1.3f); // set scale for facing left
                transform.position += Vector3.left * moveSpeed * Time.deltaTime; // move left
            }
            if(transform.position.x < playerTransform.position.x){ // if is to the left
                transform.localScale = new Vector3(1.3f, 1.3f, 1.3f); // set scale for facing right
                transform.position += Vector3.right * moveSpeed * Time.deltaTime; // move right
            }
        }
    }
}
