/*
 * A homing chain head that does not die on contact. Instead it fires DieEvent and, when
 * shouldReturn is set, flies back over 0.25 seconds toward a point 2.5 units in front of the head,
 * which follows Origin. Forward flight comes from the missile's UpdateVisual, whose wall and
 * ground checks set needExplosion. Here that flag starts the return instead of ending the
 * projectile's life.
 */
using UnityEngine;

public class ProjectileChain : ProjectileMissile
{
    [SerializeField]
    private Transform head;

    [SerializeField]
    private bool shouldReturn = false;

    private bool isReturningToOrigin = false;

    private Vector3 originalPosition = new Vector3(0, 0, 0);

    private float returningPassed = 0;
    protected override void UpdateTime()
    {
        // Reaching the target or needExplosion each fire DieEvent once. With shouldReturn, they
        // also start the return, from the target's position one unit up or from the current spot.
        // The projectile keeps updating until its life runs out.
        if (targetTransform != null && Vector3.Distance(transform.position, targetTransform.position) <= autoExplosionDistance)
        {
            if (this.DieEvent != null)
            {
                this.DieEvent(transform.position);
            }

            this.DieEvent = null;

            if (shouldReturn == true)
            {
                isReturningToOrigin = true;
                originalPosition = targetTransform.position + Vector3.up * 1f;
            }
        }

        if (this.needExplosion == true)
        {
            if (this.DieEvent != null)
            {
                this.DieEvent(transform.position);
            }

            this.DieEvent = null;

            if (shouldReturn == true)
            {
                isReturningToOrigin = true;
                originalPosition = transform.position;
            }
        }

        if (lifePassed < life)
        {
            UpdateVisual();
            lifePassed += Time.deltaTime;
        }
        else
        {
            Die();
        }
    }

    protected override void UpdateVisual()
    {
        if (isReturningToOrigin == false)
        {
            if (shouldReturn == true)
                if (this.life - this.lifePassed < 0.25f)
                {
                    isReturningToOrigin = true;
                    originalPosition = transform.position;
                }

            base.UpdateVisual();
        }
        else
        {
            returningPassed += Time.deltaTime;
            transform.position = Vector3.Lerp(originalPosition, head.transform.position + head.transform.forward * 2.5f, returningPassed / 0.25f);

            if (returningPassed >= 0.25f)
            {
                // Forces the next UpdateTime to call Die.
                lifePassed = this.life;
            }
        }

        if (Origin != null)
        {
            head.position = Origin.position;
        }
    }

    protected override void OnSpawn()
    {
        base.OnSpawn();
        // Resets the return state so a pooled chain starts fresh.
        head.localPosition = new Vector3(0, 0, 0);
        this.isReturningToOrigin = false;
        this.returningPassed = 0;
        this.originalPosition = new Vector3(0, 0, 0);
    }
}
