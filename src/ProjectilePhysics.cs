/*
 * A projectile whose Die does not despawn it. It notifies DieEvent and NeedForDespawnEvent once
 * each, leaving removal to the listener, and shows its hit effect when destroyed while connected.
 */
using QuickPool;
using System;
using UnityEngine;

public class ProjectilePhysics : Projectile
{
	protected override void Die()
	{
		if (this.DieEvent != null)
		{
			this.DieEvent(base.transform.position);
		}
		this.DieEvent = null;
		if (this.NeedForDespawnEvent != null)
		{
			this.NeedForDespawnEvent(this);
		}
		this.NeedForDespawnEvent = null;
	}

	private void OnDestroy()
	{
		// Skips the effect while the application quits or when there is no Photon connection.
		if (PhotonHandler.AppQuits)
		{
			return;
		}
		if (!PhotonNetwork.connected)
		{
			return;
		}
		if (this.showHitEffect)
		{
			PoolsManager.Spawn(base.HitEffectPrefabOnDefault.gameObject, base.transform.position, Quaternion.identity);
		}
	}

	public Action<ProjectilePhysics> NeedForDespawnEvent;
}
