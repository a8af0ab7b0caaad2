/*
 * Moves the character each frame according to the movement mode string that Character takes from
 * the active form. Horizontal input arrives through the Input System's OnMove callback and is
 * stored. Jumping reads the Space key directly and checks the ground with a downward ray. Update
 * picks which of walking and jumping run, so a form can lose jumping or air control.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class Movement : MonoBehaviour, InputSystem_Actions.IPlayerActions
{
    /// <summary>
    /// Refreshed on each Jump call. AirWalkLock therefore reads the previous frame's value, because
    /// its check comes before Jump.
    /// </summary>
    [SerializeField] bool grounded;
    [SerializeField] float Speed = 5.0f;
    [SerializeField] float JumpForce = 300.0f;
    [SerializeField] float drag;
    [SerializeField] float playerHeight = 2.1f;
    [SerializeField] SpriteRenderer spriteRenderer;
    [SerializeField] Camera cam;
    [SerializeField] LayerMask whatIsGround;
    [SerializeField] Animator animator;
    private Character character;
    private string movementState;
    /// <summary>
    /// Last value reported by OnMove, kept until the next callback.
    /// </summary>
    private Vector2 input = new Vector2();
    private Rigidbody2D rigidbody2d;

    public void OnAttack(InputAction.CallbackContext context)
    {
    }

    public void OnCrouch(InputAction.CallbackContext context)
    {
    }

    public void OnInteract(InputAction.CallbackContext context)
    {
    }

    public void OnJump(InputAction.CallbackContext context)
    {
    }

    public void OnLook(InputAction.CallbackContext context)
    {
    }

    public void OnNext(InputAction.CallbackContext context)
    {
    }

    public void OnPrevious(InputAction.CallbackContext context)
    {
    }

    public void OnSprint(InputAction.CallbackContext context)
    {
    }

    public void OnMove(InputAction.CallbackContext context){
        input = context.ReadValue<Vector2>();
    }
    void Walk(){
        // player walk animation
        if(input.x != 0){
            animator.SetBool("Walk", true);
        }
        else{
            animator.SetBool("Walk", false);
        }

        // affect the velocity of the player
        if(rigidbody2d != null){
            // Horizontal velocity is replaced outright while vertical velocity is kept, so gravity
            // and jumps carry on.
            Vector2 move = new Vector2(input.x * Speed, rigidbody2d.linearVelocity.y);

            rigidbody2d.linearVelocity = move;
        }

        // flip sprite left depending on direction
        if (input.x < 0) {
            // Character reads this X scale sign to aim its cast, and zero input keeps the last
            // facing.
            transform.localScale = new Vector3(-1, 1, 1);
        }
        // flip sprite right depending on direction
        else if (input.x > 0) {
            transform.localScale = new Vector3(1, 1, 1);
        }
    }

    void Jump(){
        bool jumpInput = Input.GetKeyDown(KeyCode.Space);

        // The ray length is half the height plus 0.3; with the default height of 2.1 that is 1.35
        // units below the pivot.
        grounded = Physics2D.Raycast(transform.position, Vector2.down, playerHeight * 0.5f + 0.3f, whatIsGround);

        if (jumpInput && grounded)
        {
            // Force is added once per key press, and only when the ray found ground on that frame.
            rigidbody2d.AddForce(new Vector2(0f, JumpForce));
            animator.SetTrigger("Jump");
        }
    }
    void Start()
    {
        animator = GetComponent<Animator>();
        character = GetComponent<Character>();
        rigidbody2d = GetComponent<Rigidbody2D>();
        if(rigidbody2d != null){
            // Rotation is frozen so physics contacts cannot tip the character over.
            rigidbody2d.constraints = RigidbodyConstraints2D.FreezeRotation;
        }
    }
    void Update()
    {
        movementState = character.GetMovementStr();

        // Normal allows jumping and walking, and JumpLock allows only walking. AirWalkLock walks
        // on the ground, zeroes horizontal speed in the air, and still allows jumping. Any other
        // string leaves the character without movement input.
        if(movementState == "Normal"){
            Jump();
            Walk();
        }
        else if(movementState == "JumpLock"){
            Walk();
        }
        else if(movementState == "AirWalkLock"){
            if(grounded){
                Walk();
            }
            else{
                rigidbody2d.linearVelocityX = 0;
            }
            Jump();
        }
    }

    void LateUpdate(){
        
    }
}
