/*
 * Drives the playable character through a Player state object that Start creates. Triggers and
 * collisions become checkpoint saves, artifact pickups, enemy resets and pushable-block rules. Key
 * presses become selection changes, shapeshifts, a cooldown-gated vine-breaking cast and a manual
 * reset. Movement and ability behaviour come from looking up Player's indices in the movementTypes
 * and abilityTypes arrays, so those arrays must line up with the Artifacts table. Every change to
 * Player state is followed by UpdateUI.
 */
using UnityEngine;

public class Character : MonoBehaviour
{
    [System.NonSerialized] public Player player;
    public string activeShapeshift;

    [SerializeField] LayerMask whatIsVines;
    [SerializeField] SpriteRenderer spriteRenderer;
    [SerializeField] public Sprite[] spriteIds;
    [SerializeField] public Texture2D[] textureIds;
    [SerializeField] public string[] movementTypes;
    [SerializeField] public string[] abilityTypes;
    [SerializeField] GameObject vfxProjectile;
    [SerializeField] Transform debris;
    private Animator animator;
    /// <summary>
    /// Slots 0 to 2 are RawImages for the previous, current and next forms. Slots 3 to 5 are text
    /// counters for Witch pieces, Wolf pieces and all pieces.
    /// </summary>
    [SerializeField] public GameObject[] slots;
    [SerializeField] float cooldownTime = 1f;
    [SerializeField] Transform artifactsParent;
    [SerializeField] GameObject gameScripts;
    private bool castCD;

    void OnTriggerEnter2D(Collider2D collision) {
        if(collision.gameObject.CompareTag("Checkpoint")){
            player.SetCheckpointPosition(collision.transform.position);
            // The checkpoint object's name must parse as an integer, or int.Parse throws.
            player.SetCheckpoint(int.Parse(collision.gameObject.name));
        }
        else{
            // Other triggers are read through their parent. Pickups are recognised by the parent's
            // Artifact tag and named by their own object name, which must be a key of the
            // Artifacts table.
            if(collision.transform.parent.gameObject.CompareTag("Artifact")){
                player.CollectArtifact(collision.gameObject.name);
                if(collision.gameObject.name == "Wolf"){
                    PlayAudioClipWithID(2);
                }
                else if(collision.gameObject.name == "Witch"){
                    PlayAudioClipWithID(1);
                }
                // The pickup is destroyed so it cannot be collected twice, and then the counters
                // and icon strip are redrawn.
                Destroy(collision.gameObject);
                UpdateUI();
            }
        }
    }
    void OnCollisionEnter2D(Collision2D collision){
        if(collision.gameObject.CompareTag("Enemy")){
            ResetToLastCheckpoint();
            PlayAudioClipWithID(3);
        }
        else{
            if(collision.gameObject.CompareTag("WolfBlock")){
                // Only a form whose ability maps to MoveBlock can slide the block. Any other form
                // gets the block's X position frozen, so the block acts as a wall.
                if(abilityTypes[player.GetAbilityID()] == "MoveBlock"){
                    // FreezeRotation alone leaves X and Y free, so the character can push the
                    // block.
                    collision.gameObject.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
                    PlayAudioClipWithID(0);
                    animator.SetTrigger("Jump");
                }
                else{
                    collision.gameObject.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;
                }
            }
        }
    }

    /// <summary>
    /// Only direct children tagged Enemy are reset, so enemies must sit directly under the given
    /// object.
    /// </summary>
    public void ResetAllEnemies(GameObject parent){
        foreach(Transform child in parent.transform){
            if(child.gameObject.CompareTag("Enemy")){
                child.gameObject.GetComponent<Enemy>().ResetToSpawn();
            }
        }
    }

    void ResetToLastCheckpoint(){
        transform.position = player.GetCheckpointPosition();
        // Passes this character's own parent, so only enemies that share that parent are sent back
        // to spawn.
        ResetAllEnemies(transform.parent.gameObject);
    }

    public string GetMovementStr(){ return movementTypes[player.GetMovementID()]; }
    /// <summary>
    /// Returns the first direct child that carries an Animator, or null; the object itself is not
    /// checked.
    /// </summary>
    public Animator GetChildAnimator(GameObject parent){
        foreach(Transform child in parent.transform){
            Animator animator = child.GetComponent<Animator>();
            if (animator != null)
            {
                return animator;
            }
        }
        return null;
    }
    public void SpawnVFXProjectile(Vector3 spawnPos, float scaleDir){
        var projectile = Instantiate(vfxProjectile);
        projectile.transform.position = spawnPos;
        projectile.transform.localScale = new Vector3(scaleDir, 1, 1);
        projectile.name = "Projectile";
        projectile.transform.parent = debris;
 
        Animator animator = GetChildAnimator(projectile);

        if (animator != null)
        {
            // The remaining time is the state length times the unplayed fraction. With a length of
            // 0.5 and a normalizedTime of 0.2, the projectile is destroyed after 0.4 seconds.
            float totalLength = animator.GetCurrentAnimatorStateInfo(0).length;
            float currentTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
            float remainingTime = totalLength * (1 - currentTime);

            Destroy(projectile, remainingTime);
        }
    }
    void UpdateUI(){
        player.UpdateShapeshiftUI(slots, textureIds);
        player.UpdateArtifactCountUI(slots);
    }
    void PlayAudioClipWithID(int id){
        gameScripts.GetComponent<AudioPlayer>().PlayClipWithID(id);
    }

    void Start()
    {
        // Starts at checkpoint 1 at the origin, with only Vampire unlocked and selected, so
        // Shapeshift sets the movement and ability indices to 0.
        player = new Player(1, new Vector2(), new(){ "Vampire" }, "Vampire", 0, 0, 0, artifactsParent);
        activeShapeshift = player.Shapeshift(spriteRenderer, spriteIds);
        UpdateUI();
        animator = transform.GetComponent<Animator>();
    }

    void Update() {
        // The else-if chain handles at most one of these keys per frame, in this order of
        // priority.
        if(Input.GetKeyDown(KeyCode.Q)){
            // Q and E only move the selection; the form changes only when F is pressed.
            player.MoveCurrentSelection("left");
            UpdateUI();
        }
        else if(Input.GetKeyDown(KeyCode.E)){
            player.MoveCurrentSelection("right");
            UpdateUI();
        }
        else if(Input.GetKeyDown(KeyCode.F)){
            var tempShapeshift = activeShapeshift;
            activeShapeshift = player.Shapeshift(spriteRenderer, spriteIds);
            // Morph takes the new form's Animation value, for example 2 for Wolf and 1 for Witch.
            animator.SetInteger("Morph", player.GetShapeshiftAnimationID(activeShapeshift));
            UpdateUI();
            // The morph sound plays only when the applied form differs from the one before.
            if(tempShapeshift != activeShapeshift){
                PlayAudioClipWithID(5);
            }
        }
        else if(Input.GetKeyDown(KeyCode.C) && !castCD){
            if(abilityTypes[player.GetAbilityID()] == "Blockbreak"){
                float objOffsetX, spawnPosOffsetX;
                Vector2 dir;

                // Facing comes from the sign of the X scale, which Movement flips, so the offsets
                // and the ray direction mirror for the left.
                if(transform.localScale.x > 0){
                    objOffsetX = 1.8f;
                    spawnPosOffsetX = 1f;
                    dir = Vector2.right;
                }
                else{
                    objOffsetX = -1.8f;
                    spawnPosOffsetX = -1f;
                    dir = Vector2.left;
                }
                // The cooldown starts here, and C is ignored until WaitForCD clears castCD after
                // cooldownTime seconds.
                castCD = true;
                StartCoroutine(WaitForCD());
                SpawnVFXProjectile(transform.position + new Vector3(objOffsetX, 1.6f, 0), spawnPosOffsetX);
                PlayAudioClipWithID(4);

                // The ray starts 1 unit ahead at height 1.6 and runs 1.55 units, so a vine counts
                // only between 1 and 2.55 units ahead; only the first hit is destroyed.
                RaycastHit2D hit = Physics2D.Raycast(transform.position + new Vector3(spawnPosOffsetX, 1.6f, 0), dir, 1.55f, whatIsVines);
                if (hit.collider != null)
                {
                    Destroy(hit.collider.gameObject);
                }
            }
        }
        else if(Input.GetKeyDown(KeyCode.R)){
            ResetToLastCheckpoint();
        }
    }
    System.Collections.IEnumerator WaitForCD()
    {
        yield return new WaitForSeconds(cooldownTime);
        castCD = false;
    }
}
