/*
 * Adds attack and damage flags and yaw turning to a destroyable entity. Outside code toggles the
 * flags through the four public Start and End methods. Subclasses set targetYRotation and then
 * call UpdateRotation each frame to turn toward it.
 */
using UnityEngine;

public class AliveEntity : DestroyableEntity
{
    [SerializeField] protected bool _attackingNow;
    public bool AttackingNow { get { return _attackingNow; } }
    protected bool _damagingNow;
    public bool DamagingNow { get { return _damagingNow; } }

    [SerializeField] protected float rotationSpeed = 1f;

    protected CharacterController characterController;
    protected float targetYRotation;

    protected override void Start()
    {
        base.Start();
        characterController = GetComponent<CharacterController>();
        if (characterController != null)
        {
            // The tiny downward move right after fetching the controller gives it a grounded state
            // before the first Update reads isGrounded.
            characterController.Move(Vector3.down * 0.01f);
        }
    }

    protected void UpdateRotation()
    {
        // Turns at most rotationSpeed degrees per second along the shortest arc; for example, 360
        // at 60 fps steps 6 degrees a frame. Pitch and roll are reset to zero.
        float result = Mathf.MoveTowardsAngle(transform.eulerAngles.y, targetYRotation, rotationSpeed * Time.deltaTime);
        transform.rotation = Quaternion.Euler(0, result, 0);
    }

    public void StartAttack()
    {
        _attackingNow = true;
    }
    public void EndAttack()
    {
        _attackingNow = false;
    }
    public void StartDamage()
    {
        _damagingNow = true;
    }
    public void EndDamage()
    {
        _damagingNow = false;
    }
}
