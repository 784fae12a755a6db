/*
 * A straight shot that moves forward at speed and stops at the intended stop point rather than
 * overshooting. On death it shows the character or default hit effect at the recorded hit point.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class ProjectileRay : Projectile
{
	protected override void UpdateVisual()
	{
		Vector3 step = base.transform.forward * this.speed * Time.deltaTime;
		Vector3 toHit = this.hitPosition - base.transform.position;
		// At speed 100 and 0.02 second frames the step is 2 units; with 1.5 units left to
		// hitPosition, it snaps to intendedStopPosition instead.
		if (step.magnitude > toHit.magnitude)
		{
			base.transform.position = this.intendedStopPosition;
			return;
		}
		base.transform.position += step;
	}

	protected override void Die()
	{
		if (this.showHitEffect)
		{
			if (this.LayerOfHit == this.layerOfCharacter || this.LayerOfHit == this.layerOfHitbox)
			{
				if (this.HitEffectPrefabOnCharacter != null)
				{
					QuickPool.PoolsManager.Spawn(this.HitEffectPrefabOnCharacter.gameObject, this.hitPosition, Quaternion.LookRotation(this.normalOfHit));
				}
			}
			else if (this.HitEffectPrefabOnDefault != null)
			{
                QuickPool.PoolsManager.Spawn(base.HitEffectPrefabOnDefault.gameObject, this.hitPosition, Quaternion.LookRotation(this.normalOfHit));
			}
		}
		base.Die();
	}
}
