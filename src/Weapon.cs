/*
 * Base for weapons held under an AliveEntity. At Start it finds the nearest owner up the hierarchy
 * and looks up the Destroyable layer.
 */
using UnityEngine;

public class Weapon : Entity
{
    protected AliveEntity owner;

    protected LayerMask destroyableLayer;

    protected override void Start()
    {
        base.Start();
        owner = GetComponentInParent<AliveEntity>();
        destroyableLayer = LayerMask.NameToLayer("Destroyable");
    }
}
