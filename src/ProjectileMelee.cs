/*
 * A stationary hit that, at the end of the frame in which it spawns, shows the character or
 * default hit effect at the recorded hit point and normal. It then expires after its life, like
 * the base class.
 */
using System.Collections;
using UnityEngine;

public class ProjectileMelee : Projectile
{
    protected override void OnSpawn()
    {
        base.OnSpawn();

        StartCoroutine(ShowEffectOnSpawnAfter());
    }

    IEnumerator ShowEffectOnSpawnAfter()
    {
        // Waiting lets hit fields that are set after spawning in the same frame be read.
        yield return new WaitForEndOfFrame();

        // 이펙트는 맞는 지점.
        if (this.showHitEffect == true)
            if (LayerOfHit == layerOfCharacter || LayerOfHit == layerOfHitbox)
            {
                if (HitEffectPrefabOnCharacter != null)
                {
                    QuickPool.PoolsManager.Spawn(HitEffectPrefabOnCharacter.gameObject, hitPosition, Quaternion.LookRotation(normalOfHit));
                }
            }
            else
            {
                if (HitEffectPrefabOnDefault != null)
                {
                    QuickPool.PoolsManager.Spawn(HitEffectPrefabOnDefault.gameObject, hitPosition, Quaternion.LookRotation(normalOfHit));
                }
            }
    }
}
