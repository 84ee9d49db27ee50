/*
 * Player character moved by a CharacterController along the z axis from horizontal input, with
 * jumping, gravity and a knockback velocity that decays each frame. Start replaces the animator
 * with one on a child, and Update feeds grounded state and speed to it. Taking damage pushes her
 * away from the damage source along z.
 */
using UnityEngine;

public class Witch : AliveEntity
{
    [SerializeField]
    private float runSpeed = 2;
    [SerializeField]
    private float jumpHeight = 2;

    float horizontal;

    [Header("Debug")]
    [SerializeField]
    private Vector3 velocity;
    [SerializeField]
    private bool isGrounded;
    protected override void Start()
    {
        base.Start();
        animator = GetComponentInChildren<Animator>();
    }

    protected override void Update()
    {
        base.Update();
        isGrounded = characterController.isGrounded;
        animator.SetBool("isGrounded", isGrounded);
        if (isGrounded && velocity.y < 0)
        {
            // A small constant downward speed while grounded keeps the controller pressed to the
            // floor instead of accumulating fall speed.
            velocity.y = -2f;
        }

        float horizontal = Input.GetAxis("Horizontal");
        if (Mathf.Abs(horizontal) > 0)
        {
            // Faces yaw 0 for positive input and 180 for negative.
            targetYRotation = horizontal > 0 ? 0 : 180;

            // With both directions held and a small axis value, input is pushed 90% toward ±0.5;
            // for example, 0.2 becomes 0.2 + (0.5 − 0.2) × 0.9 = 0.47.
            if (Mathf.Abs(horizontal) < 0.5f && BothKeysPressed())
            {
                // Trigger Malfunction
                if (horizontal > 0)
                {
                    horizontal = Mathf.Lerp(horizontal, 0.5f, 0.9f);
                }
                else
                {
                    horizontal = Mathf.Lerp(horizontal, -0.5f, 0.9f);
                }
            }
        }

        float walkSpeed = Mathf.Abs(horizontal);
        animator.SetFloat("Speed", walkSpeed);
        characterController.Move(Vector3.forward * horizontal * runSpeed * Time.deltaTime);

        if (Input.GetKeyDown(KeyCode.Space) && isGrounded)
        {
            animator.SetTrigger("Jump");
            // Uses v = sqrt(2gh); with height 2 and gravity −9.81, that gives about 6.26 upward.
            velocity.y = Mathf.Sqrt(jumpHeight * -2f * Physics.gravity.y);
        }
        velocity.y += Physics.gravity.y * Time.deltaTime;
        characterController.Move(velocity * Time.deltaTime);

        UpdateRotation();

        if (Mathf.Abs(velocity.z) > 0)
        {
            // Knockback decays exponentially at rate 42 per second; for example, 20 drops to about
            // 9.9 after a 1/60 s frame.
            velocity.z *= Mathf.Exp(-42f * Time.deltaTime);
        }
    }

    public bool BothKeysPressed()
    {
        bool left = Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow);
        bool right = Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow);

        return left && right;
    }

    public override void DealDamage(int damage, Vector3 damageSource)
    {
        base.DealDamage(damage, damageSource);
        // Knockback is 20 along +z, flipped negative when the source lies ahead on z, so she is
        // pushed away from it.
        velocity.z = 20;
        if (damageSource.z > transform.position.z)
            velocity.z *= -1;
    }
}
