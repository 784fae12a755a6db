/*
 * A flying projectile with optional gravity and homing. UpdateVisual moves it each frame and sets
 * needExplosion when a raycast finds a wall, or ground when gravity is on. UpdateTime then calls
 * Die on that flag, on nearing the target, or when life expires. Die spawns the default hit effect
 * facing back along the flight before the pooled despawn.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class ProjectileMissile : Projectile
{
    protected bool needExplosion = false;

    [SerializeField]
    private bool useGravity = false;

    [SerializeField]
    private Vector3 initialUpVelocity = new Vector3(0, 0, 0);

    [ReadOnly]
    [SerializeField]
    private Vector3 upVelocity = new Vector3(0, 0, 0);

    [SerializeField]
    protected float autoExplosionDistance = 3;

    private float modifierPower = 0.5f;

    protected Transform targetTransform;

    public Vector3 InitialUpVelocity => this.initialUpVelocity;

    public Vector3 UpVelocity
    {
        get => this.upVelocity;
        set => this.upVelocity = value;
    }

    public Transform TargetTransform { get => this.targetTransform; set => this.targetTransform = value; }

    protected override void OnSpawn()
    {
        base.OnSpawn();

        // Restores the launch vertical velocity; without gravity it stays zero.
        if (this.useGravity == true)
            this.upVelocity = this.initialUpVelocity;

        this.needExplosion = false;
    }

    protected override void UpdateTime()
    {
        // The missile explodes within autoExplosionDistance (3 by default) of the target. A flag
        // set by UpdateVisual is acted on the next frame.
        if (targetTransform != null && Vector3.Distance(transform.position, targetTransform.position) <= autoExplosionDistance)
        {
            needExplosion = true;
        }

        if (lifePassed < life && needExplosion == false)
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
        if (useGravity == true)
        {
            upVelocity += Physics.gravity * Time.deltaTime;
        }
        else
        {
            upVelocity = Vector3.zero;
        }

        Vector3 resultVector = Vector3.zero;

        if (targetTransform != null)
        {
            // Aims one unit above the target's pivot. The 0.5 pull is added to forward and the sum
            // is renormalized, so forward (0,0,1) with a target to the right gives about
            // (0.447,0,0.894), a bend of roughly 27 degrees. Forward itself is not rotated, so the
            // bend does not build up over frames.
            Vector3 targetPower = ((targetTransform.position + Vector3.up * 1) - transform.position).normalized * this.modifierPower;
            resultVector = (((transform.forward + targetPower).normalized * speed) + upVelocity) * Time.deltaTime;
        }
        else
        {
            resultVector = ((transform.forward * speed) + upVelocity) * Time.deltaTime;
        }

        // Ground is ignored without gravity. Either hit stops the move and flags an explosion.
        if (this.CheckWall(resultVector.normalized) == false && (this.CheckGround() == false || this.useGravity == false))
        {
            transform.position += resultVector;
        }
        else
        {
            needExplosion = true;
        }
    }

    protected override void Die()
    {
        if (this.showHitEffect == true)
        {
            QuickPool.PoolsManager.Spawn(HitEffectPrefabOnDefault.gameObject, transform.position, Quaternion.LookRotation(transform.forward * -1));
        }

        base.Die();
    }

    public bool CheckWall(Vector3 direction)
    {
        // Without a living firing character, both checks report a hit, so the missile explodes.
        if (this.FiringCharacter == null || this.FiringCharacter.gameObject == null)
        {
            return true;
        }

        RaycastHit raycastHit;

        // The ray covers one frame of travel at speed and skips the Loot and Ignore Raycast
        // layers.
        Physics.Raycast(
            transform.position,
            direction,
            out raycastHit,
            speed * Time.deltaTime,
            layerMaskNormal
            );

        // Hits on the firer's own transform or on a Hitbox-layer object don't count.
        if (raycastHit.transform != null)
        {
            // 자기 몸뚱아리에는 불발. 히트박스는 제외.
            if (raycastHit.transform != this.FiringCharacter.transform && raycastHit.transform.gameObject.layer != layerOfHitbox)
            {
                return true;
            }
        }

        return false;
    }

    public bool CheckGround()
    {
        if (this.FiringCharacter == null || this.FiringCharacter.gameObject == null)
        {
            return true;
        }

        RaycastHit raycastHit;

        // Casts along the vertical velocity, 1.5 times one frame's vertical travel, so ground is
        // caught slightly early.
        Physics.Raycast(
            transform.position,
            upVelocity.normalized,
            out raycastHit,
            upVelocity.magnitude * Time.deltaTime * 1.5f,
            layerMaskNormal
            );

        if (raycastHit.transform != null)
        {
            if (raycastHit.transform != this.FiringCharacter.transform && raycastHit.transform.gameObject.layer != layerOfHitbox)
            {
                return true;
            }
        }

        return false;
    }
}
