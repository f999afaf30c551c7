/*
 * Moves the locally owned character through a CharacterController, relative to the camera's yaw.
 * Each frame the owner applies gravity, then copies the controller's grounded flag, then moves;
 * other instances do nothing in Update. Input is read only while grounded, so the last direction
 * carries on through the air. Moving turns the body smoothly toward the input direction plus the
 * camera yaw, and when input stops it keeps turning toward the last pressed direction. While
 * isClimbing is set, both gravity and movement are skipped.
 */
using Unity.Netcode;
using UnityEngine;
using Cinemachine;



[RequireComponent(typeof(CharacterController))]
public class PlayerScript : NetworkBehaviour
{
    [SerializeField] private CinemachineFreeLook myCamera;
    public float jumpHeight = 2f;
    public float gravity = -15f;
    public float walkSpeed = 6f;
    private float characterSpeed = 6f;
    public float verticalVelocity;
    float wavingDirection = 0.5f;
    public Transform groundCheck;
    private float groundDistance = 0.2f;
    public LayerMask groundMask;
    public LayerMask climbLayerMask;
    private bool isCrouching;
    float climbingRayLength = 1f;
    private Transform cam;
    float turnSmoothness = 0.1f;
    
    private float speed;
    private float horizontal;
    private float vertical;
    private float walkValue;
    private float walkBlend;
    private float wavingValue;
    private bool isWaving;
    private bool isGrounded;
    private bool isClimbing;
    private CharacterController player;
    private float camY;
    private float targetangle;
    private bool canClimb;
    private float turnSmoothVelocity;
    private RaycastHit hit;
    private Vector3 moveDir;
    private bool isHit;
    private Vector3 directionNotPressed;

    // Start is called before the first frame update
    void Start()
    {
        if(IsOwner)
        {
            // A high priority makes the owner's free-look camera the live Cinemachine camera;
            // other players' cameras keep their set priority.
            myCamera.Priority = 100;
        }
        cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Transform>();

        player = GetComponent<CharacterController>();
    }

    void Update()
    {
        if (!IsOwner)
        {
            return;
        }
        // JumpAndGravity reads isGrounded from the previous frame, because GroundCheck runs after
        // the vertical move.
        JumpAndGravity();
        GroundCheck();
        Move();
    }

    private void RotateDirection(Vector3 direction, float camY)
    {
        // Atan2(x, z) gives the input's angle from forward. For example, input (1,0,0) gives 90
        // degrees, and with a camera yaw of 30 the target is 120.
        targetangle = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg + camY;

        float angle = Mathf.SmoothDampAngle(transform.eulerAngles.y, targetangle, ref turnSmoothVelocity, turnSmoothness);

        transform.rotation = Quaternion.Euler(0, angle, 0);

        moveDir = Quaternion.Euler(0f, angle, 0f) * Vector3.forward;
    }

    private void JumpAndGravity()
    {
        if(isClimbing)
        {
            return;
        }

        if (isGrounded && verticalVelocity < 0)
        {
            // A small constant downward speed keeps the controller pressed onto the ground instead
            // of building up speed while standing.
            verticalVelocity = -2f;
        }

        verticalVelocity += gravity * Time.deltaTime;

        player.Move(new Vector3(0, verticalVelocity, 0) * Time.deltaTime);
    }

    private void GroundCheck()
    {
        isGrounded = player.isGrounded;
    }

   
    private void Move()
    {

        if(isClimbing)
        {
            return;
        }

        // Inside this check, in the air the previous frame's axis values stay in place, so the
        // character keeps moving the same way until it lands.
        if (isGrounded)
        {
            // Get Input
            horizontal = Input.GetAxisRaw("Horizontal");
            vertical = Input.GetAxisRaw("Vertical");
        }

        Vector3 dir = new Vector3(horizontal, 0, vertical).normalized;

        if (dir.magnitude > 0.1f)
        {
            walkValue = 1f;
            camY = cam.eulerAngles.y;
            RotateDirection(dir, camY);
            speed = characterSpeed;
            directionNotPressed = new Vector3(horizontal, 0, vertical).normalized;
            player.Move(moveDir.normalized * speed * Time.deltaTime);

        }
        else
        {
            walkValue = 0f;
            // With no input, the body turns toward the last pressed direction using the camY saved
            // back then, so an unfinished turn still completes.
            RotateDirection(directionNotPressed, camY);
            speed = 0f;
        }

        if (walkBlend != walkValue)
        {
            // Eases walkBlend a tenth of the gap per frame-second toward walkValue, and snaps it
            // within 0.01 of either end so it settles exactly at 0 or 1.
            walkBlend = Mathf.Lerp(walkBlend, walkValue, Time.deltaTime * 10f);
            if (walkBlend < 0.01f)
            {
                walkBlend = 0f;
            }
            if (walkBlend > 0.99f)
            {
                walkBlend = 1f;
            }
        }
    }
}
