/*
 * Each test builds its own scene, drives it by Scene.Run at 60 frames a second with chosen keys,
 * and reads the results from transforms, Animator parameters and HP read by reflection. The checks
 * cover keeping the first Core, the witch's turning, jumping, axis and knockback, her hit window
 * and flashing, and the enemy's chase, attack hold and weapon contact.
 */
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CoreTests
{
    [Fact]
    public void TheFirstCoreStays()
    {
        var scene = Scene.Build();
        // The second Core's Awake runs inside AddComponent, so the check needs no frame.
        new GameObject().AddComponent<Core>();
        Assert.Same(scene.core, Core.instance);
    }
}

public class WitchTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test starts from a freshly built scene.
    /// </summary>
    readonly Scene scene = Scene.Build();
    Transform Witch => scene.witch.transform;
    Animator Animator => scene.witch.GetComponentInChildren<Animator>();

    [Fact]
    public void RunTurnsAndMoves()
    {
        scene.Run(1, KeyCode.A);
        // 720 degrees a second over 1/60 s is 12 degrees, so turning from 0 toward 180 leaves 348.
        Assert.Equal(360 - 720f / 60, Witch.eulerAngles.y, 3);
        scene.Run(29, KeyCode.A);
        // Reaching 180 takes 15 frames of 12 degrees, and MoveTowardsAngle then stays on the
        // target.
        Assert.Equal(180, Witch.eulerAngles.y);
        float z = Witch.position.z;
        scene.Run(60, KeyCode.A);
        Assert.Equal(z - 2, Witch.position.z, 3);
        Assert.Equal(1f, Animator.parameters["Speed"]);
        Assert.Equal(true, Animator.parameters["isGrounded"]);
    }

    [Fact]
    public void JumpRisesOnceAndLands()
    {
        scene.Run(1, KeyCode.Space);
        Assert.Equal(true, Animator.parameters["Jump"]);
        float top = 0;
        for (int i = 0; i < 100; i++)
        {
            // An empty key list between presses makes Space at i = 20 a new key-down while she is
            // in the air.
            scene.Run(1, i == 20 ? [KeyCode.Space] : []);
            top = System.Math.Max(top, Witch.position.y);
        }
        Assert.InRange(top, 1.9f, 2.05f);
        Assert.True(scene.witch.GetComponent<CharacterController>().isGrounded);
    }

    [Fact]
    public void BothKeysKeepAWeakAxisUp()
    {
        scene.Run(30, KeyCode.A, KeyCode.D);
        Assert.Equal(0, Witch.position.z);
        scene.Run(30, KeyCode.D);
        // Both keys pull the axis from 1 toward 0 by 0.05 a frame, to 0.45 after 11 frames.
        scene.Run(11, KeyCode.A, KeyCode.D);
        Assert.True((float)Animator.parameters["Speed"] > 0.49f);
    }

    [Fact]
    public void AHitPushesHerAway()
    {
        float z = Witch.position.z;
        scene.witch.DealDamage(1, new Vector3(0, 0, z + 1));
        scene.Run(1);
        // A hit from z + 1 pushes toward smaller z; the first frame moves 20/60.
        Assert.Equal(z - 20f / 60, Witch.position.z, 3);
        scene.Run(30);
        Assert.InRange(Witch.position.z, z - 1, z - 0.5f);
        z = Witch.position.z;
        scene.witch.DealDamage(1, new Vector3(0, 0, z - 1));
        scene.Run(1);
        Assert.Equal(z + 20f / 60, Witch.position.z, 3);
    }
}

public class DamageTests
{
    readonly Scene scene = Scene.Build();

    [Fact]
    public void AHitCostsHPOpensTheWindowAndFlashes()
    {
        // Past the invincibility window that the scene starts in.
        scene.Run(65);
        scene.witch.DealDamage(1, Vector3.zero);
        // The second hit falls inside the window that the first one opened.
        scene.witch.DealDamage(1, Vector3.zero);
        Assert.Equal(2, Scene.HP(scene.witch));
        bool lit = scene.WitchLit;
        Assert.True(lit);
        int toggles = 0;
        for (int i = 0; i < 70; i++)
        {
            scene.Run(1);
            toggles += lit != scene.WitchLit ? 1 : 0;
            lit = scene.WitchLit;
        }
        Assert.InRange(toggles, 9, 11);
        Assert.False(lit);
        scene.witch.DealDamage(1, Vector3.zero);
        Assert.Equal(1, Scene.HP(scene.witch));
    }

    [Fact]
    public void AtZeroHPItLeavesTheFrames()
    {
        scene.Run(65);
        // Three damage takes HP to 0, and the witch's object then leaves Engine.objects, so
        // pressing D afterwards moves nothing.
        scene.witch.DealDamage(3, Vector3.zero);
        float z = scene.witch.transform.position.z;
        scene.Run(30, KeyCode.D);
        Assert.Equal(z, scene.witch.transform.position.z);
    }
}

public class EnemyTests
{
    readonly Scene scene = Scene.Build();
    Transform Enemy => scene.enemy.transform;

    [Fact]
    public void ItChasesInsideAggroRadius()
    {
        // At distance 8 she is outside the aggro radius of 5; at z = 12 she is 4 away.
        scene.Run(30);
        Assert.Equal(8, Enemy.position.z);
        scene.witch.transform.position = new Vector3(0, 0, 12);
        scene.Run(1);
        Assert.True(Enemy.position.z > 8);
        // 360 degrees a second turns 6 degrees a frame from 180.
        Assert.Equal(180 - 360f / 60, Enemy.eulerAngles.y, 3);
        scene.Run(30);
        Assert.Equal(0, Enemy.eulerAngles.y);
    }

    [Fact]
    public void ItAttacksAndHoldsUntilEndAttack()
    {
        // At 1.5 away she is inside the attack radius of 2.
        scene.witch.transform.position = new Vector3(0, 0, 6.5f);
        scene.Run(1);
        Assert.True(scene.enemy.AttackingNow);
        Assert.Equal(true, scene.enemy.GetComponent<Animator>().parameters["Attack"]);
        scene.witch.transform.position = new Vector3(0, 0, 9);
        scene.Run(50);
        Assert.Equal(new Vector3(0, 0, 8), Enemy.position);
        Assert.Equal(180, Enemy.eulerAngles.y);
        // EndAttack comes 1 s into the clip, about frame 60, so by frame 71 the enemy turns again.
        scene.Run(20);
        Assert.False(scene.enemy.AttackingNow);
        Assert.NotEqual(180, Enemy.eulerAngles.y);
    }

    [Fact]
    public void ItsSwingHitsHer()
    {
        scene.Run(1);
        while (Scene.HP(scene.witch) == 3 && scene.frame < 300)
            scene.Run(1, KeyCode.D);
        Assert.Equal(2, Scene.HP(scene.witch));
        Assert.True(scene.enemy.DamagingNow);
        // The blade starts touching its own wielder's body while the window is open.
        scene.enemy.gameObject.AddComponent<Collider>();
        scene.Run(1);
        Assert.Equal(3, Scene.HP(scene.enemy));
    }

    [Fact]
    public void TouchOutsideTheWindowDoesNoHarm()
    {
        scene.Run(65);
        // Trigger enters fire only when a pair begins to overlap, so touching her before
        // StartDamage at 0.2 s gives no later hit.
        scene.witch.transform.position = Enemy.position;
        scene.Run(60);
        Assert.Equal(3, Scene.HP(scene.witch));
        Assert.True(scene.enemy.AttackingNow);
    }
}
