/*
 * Deals damage to destroyable entities its trigger touches, but only while the owner's DamagingNow
 * flag is set.
 */
using UnityEngine;

public class MeleeWeapon : Weapon
{
    [SerializeField]
    private int damage;

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!owner.DamagingNow)
            return;

        // Searching parents lets a child collider reach its entity. Excluding the owner prevents
        // self-hits, and the owner's position is passed as the damage source.
        DestroyableEntity entity = other.GetComponentInParent<DestroyableEntity>();
        if (entity != null && entity != owner)
        {
            entity.DealDamage(damage, owner.transform.position);
        }
    }
}
