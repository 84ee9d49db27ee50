/*
 * Base for scene objects; Awake caches the Core singleton and the Animator. Core must have run
 * Awake first, or core stays null.
 */
using UnityEngine;

public class Entity : MonoBehaviour
{
    protected Animator animator;
    protected Core core;

    protected virtual void Awake()
    {
        core = Core.instance;
        animator = GetComponent<Animator>();
    }
    protected virtual void Start() { }
    protected virtual void Update() { }
}
