/*
 * Tracks hit points with a timed invincibility window and flashes all child materials red while
 * that window runs. DealDamage resets the shared frameTimer, Update advances it, and the blink
 * coroutine loops on the same timer, so the flash lasts as long as the immunity. Reaching zero HP
 * calls the overridable Die.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestroyableEntity : Entity
{
    [SerializeField] private int maxHP;
    [SerializeField] private int currentHP;

    [SerializeField] float invincibilityFrame;
    [SerializeField] float frameTimer;

    // For flashing
    private Renderer[] renderers;
    private Coroutine flashCoroutine;

    private static readonly int EmissionColorProperty = Shader.PropertyToID("_EmissionColor");

    protected override void Awake()
    {
        base.Awake();
        // The emission keyword is enabled on every child material up front so later _EmissionColor
        // changes take effect.
        renderers = GetComponentsInChildren<Renderer>();

        foreach (var renderer in renderers)
        {
            foreach (var mat in renderer.materials)
            {
                mat.EnableKeyword("_EMISSION");
            }
        }
    }

    protected override void Start()
    {
        base.Start();
        // HP refills to maxHP on Start, overriding any serialized currentHP.
        currentHP = maxHP;
    }

    protected override void Update()
    {
        base.Update();
        // The timer stops growing once it reaches invincibilityFrame, and a full timer means
        // vulnerable. A serialized frameTimer below the window makes the entity immune at spawn
        // until it fills.
        if (frameTimer < invincibilityFrame)
        {
            frameTimer += Time.deltaTime;
        }
    }
    public virtual void DealDamage(int damage, Vector3 damageSource)
    {
        // Hits inside the window are dropped, not queued.
        if (frameTimer < invincibilityFrame)
            return;

        frameTimer = 0;
        currentHP -= damage;

        // Die runs before TriggerFlash, so the flash still starts even on a killing blow.
        if (currentHP <= 0)
            Die();

        TriggerFlash();
    }

    public void TriggerFlash()
    {
        // Stopping the previous blink keeps two coroutines from toggling the same materials out of
        // step.
        if (flashCoroutine != null)
            StopCoroutine(flashCoroutine);
        flashCoroutine = StartCoroutine(BlinkRoutine());
    }

    /// <summary>
    /// Flash for hit ;-;
    /// </summary>
    private IEnumerator BlinkRoutine()
    {
        bool isLit = false;

        // Toggles every 0.1 s while the window runs; for example, a 0.5 s window gives about five
        // toggles.
        while (frameTimer < invincibilityFrame)
        {
            isLit = !isLit;
            SetEmissionColor(isLit ? Color.red * 2f : Color.black);

            var blinkInterval = 0.1f;
            yield return new WaitForSeconds(blinkInterval);
        }

        // Leaves the emission unlit whatever phase the last toggle ended on.
        SetEmissionColor(Color.black); // Really, no more flashing stuff
    }

    private void SetEmissionColor(Color color)
    {
        foreach (var renderer in renderers)
        {
            foreach (var mat in renderer.materials)
            {
                mat.SetColor(EmissionColorProperty, color);
            }
        }
    }

    public virtual void Die()
    {
        Destroy(gameObject);
    }
}
