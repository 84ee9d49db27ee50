/*
 * Chases the player on a NavMesh once within aggroRadius and steers its own yaw from the agent's
 * desired velocity. When close and facing the player, it starts an attack. While AttackingNow is
 * set, the whole update is skipped, so only EndAttack lets it move again.
 */
using UnityEngine;
using UnityEngine.AI;

public class Enemy : AliveEntity
{
    [SerializeField] protected float aggroRadius;
    [SerializeField] protected float attackRadius;
    NavMeshAgent agent;

    protected override void Awake()
    {
        base.Awake();
        agent = GetComponent<NavMeshAgent>();
        // Rotation is driven by UpdateRotation instead of the agent.
        agent.updateRotation = false;
    }

    protected override void Update()
    {
        base.Update();

        if (AttackingNow)
            return;

        if (Vector3.Distance(transform.position, core.Player.transform.position) < aggroRadius)
        {
            agent.destination = core.Player.transform.position;
        }

        if (agent.desiredVelocity != Vector3.zero)
        {
            targetYRotation = Quaternion.LookRotation(agent.desiredVelocity).eulerAngles.y;
            UpdateRotation();
        }

        // Attack checks run only when the yaw is within 0.01 degrees of the target or the agent
        // wants no movement.
        if (Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.y, targetYRotation)) < 0.01f || agent.desiredVelocity == Vector3.zero)
        {
            if (Vector3.Distance(transform.position, core.Player.transform.position) < attackRadius)
            {
                var direction = (core.Player.transform.position - transform.position).normalized;
                // Zeroing x and y keeps only the z component, so facing is judged along a single z
                // axis.
                direction.x = direction.y = 0;
                direction = direction.normalized;

                float dot = Vector3.Dot(transform.forward, direction);
                float facingThreshold = 0.9f;
                // A dot above 0.9 means within about 26 degrees of facing; otherwise being within
                // 0.25 units on z also counts.
                if (dot > facingThreshold || Mathf.Abs(transform.position.z - core.Player.transform.position.z) < 0.25f)
                {
                    _attackingNow = true;
                    // Clearing the path stops the agent during the attack.
                    agent.ResetPath();
                    animator.SetTrigger("Attack");
                }
            }
        }
    }
}
