// Part of the stand-in for the Unity engine, not Unity.
namespace UnityEngine.AI;

/// <summary>
/// Walks a straight line to its destination at speed, on the ground it stands on.
/// </summary>
public class NavMeshAgent : Component
{
    public float speed = 3.5f;
    public bool updateRotation = true;
    bool hasPath;
    Vector3 target;

    public Vector3 destination
    {
        get { return target; }
        set { (target, hasPath) = (value with { y = transform.position.y }, true); }
    }

    public Vector3 desiredVelocity => hasPath ? (target - transform.position).normalized * speed : Vector3.zero;

    public void ResetPath() => hasPath = false;

    internal void Advance()
    {
        if (!hasPath)
            return;
        if (Vector3.Distance(transform.position, target) <= speed * Time.deltaTime)
            (transform.position, hasPath) = (target, false);
        else
            transform.position += desiredVelocity * Time.deltaTime;
    }
}
