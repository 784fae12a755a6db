/*
 * A hitscan weapon. Attack resolves hits at once by raycasting from the first muzzle along each
 * muzzle's direction. It stops shots at other players' barriers, doubles damage on head hitboxes,
 * and applies team rules for healing, damage, knockback, pull and turrets.
 * GenerateProjectileCoroutine only draws the shot: it casts again, then spawns a muzzle flash and
 * a pooled ray whose life and stop point make the ray end where it struck. The two methods share
 * only the weapon's fields, so the drawn ray comes from its own cast, separate from the masked
 * casts that deal damage.
 */
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WeaponRay : Weapon
{
    /// <summary>
    /// Damage is dealt here, before base.Attack runs.
    /// </summary>
    protected override (Vector3, Vector3) Attack()
    {
        var muzzlesToUse = muzzles;
        if (muzzlesOverrided != null) muzzlesToUse = muzzlesOverrided;
        // Points toward the owner's aiming point or along the first muzzle. Every muzzle's ray
        // starts at sourcePosition, not at its own muzzle.
        Vector3 sourceDirection = overrideDirectionByOwner ? (ownerInventory.AimToUse.AimingPoint.position - muzzlesToUse[0].position).normalized : muzzlesToUse[0].transform.forward;
        Vector3 sourcePosition = muzzlesToUse[0].position;

        foreach (var muzzle in muzzlesToUse)
        {
            var directionToUse = sourceDirection;
            // Multi-muzzle weapons offset each ray by the muzzle's local rotation, so one call can
            // hit the same target once per muzzle.
            if (muzzlesToUse.Count > 1) directionToUse = Quaternion.LookRotation(directionToUse) * muzzle.localRotation * Vector3.forward;
            var hitsBarrier = Physics.RaycastAll(sourcePosition, directionToUse, 100f, layerMaskForBarrier);

            // Sorted nearest first, so the scan below can stop at the first hit beyond the target.
            var orderedHits = new List<RaycastHit>(hitsBarrier).OrderBy(n => n.distance).ToList();

            // Only barriers nearer than the first character along the ray can block the shot.
            var targetDistance = Mathf.Infinity;
            if (Physics.Raycast(sourcePosition, directionToUse, out RaycastHit nearestTargetHit, 100f, layerMaskForHitbox | layerMaskForCharacterCollider)) targetDistance = nearestTargetHit.distance;

            // Becomes true for any barrier of another owner that lies before the target. The
            // weapon owner's own barriers let the shot through.
            var isBarrierInWay = false;
            foreach (var hit in orderedHits)
            {
                if (hit.distance > targetDistance) break;
                var layer = hit.transform.gameObject.layer;
                // Hits that are not on barrierLayer are ignored.
                if (layer == barrierLayer)
                {
                    if(hit.transform.GetComponent<Barrier>() != null)
                    {
                        if (hit.transform.GetComponent<Barrier>().OwnerHealth != ownerHealth)
                        {
                            isBarrierInWay = true;
                        }
                    }
                    else
                    {
                        // An object on the barrier layer without a Barrier component ends the
                        // scan, and isBarrierInWay keeps whatever it already holds.
                        break;
                    }
                }
            }

            if(!isBarrierInWay)
            {
                RaycastHit hit;
                bool isHit = false;
                Transform target = null;

                // Head hitboxes are tried first. A shot counts as a headshot only when the nearest
                // hit on the hitbox mask is on hitBoxLayer and carries HeadHitbox, and the damage
                // then goes to its OwnerTransform.
                Physics.Raycast(sourcePosition, directionToUse, out hit, 100f, layerMaskForHitbox);
                if (hit.transform != null && hit.transform.gameObject.layer == hitBoxLayer && hit.transform.GetComponent<HeadHitbox>() != null)
                {
                    target = hit.transform.GetComponent<HeadHitbox>().OwnerTransform;
                    isHit = true;
                }

                if(!isHit)
                {
                    // Otherwise falls back to the nearest collider on the character-collider mask;
                    // target is null-checked below.
                    Physics.Raycast(sourcePosition, directionToUse, out hit, 100f, layerMaskForCharacterCollider);
                    target = hit.transform;
                }

                if (target != null)
                {
                    //handling characters
                    var ch = target.GetComponent<CharacterHealth>();
                    if (ch != null) //캐릭터에게 데미지
                    {
                        var otherTeam = target.GetComponent<CharacterTeam>();
                        // Teammates, meaning a shared team other than NONE, are only ever healed,
                        // and only when healAllyPower is nonzero.
                        if (ownerTeam.Team != CharacterTeamType.NONE && ownerTeam.Team == otherTeam.Team) //팀 동료에게 한정
                        {
                            if (healAllyPower != 0) //회복 기작 있을 시
                            {
                                // Sent as armor while AdditionalHp is below MaxAdditionalHP, and
                                // as healing otherwise.
                                if (ch.MaxAdditionalHP - ch.AdditionalHp > 0) ch.ReceiveArmor(healAllyPower);
                                else ch.ReceiveHeal(healAllyPower);
                            }
                        }
                        else if (ownerTeam.Team == CharacterTeamType.NONE || ownerTeam.Team != otherTeam.Team) //상대에게
                        {
                            // The push direction runs from the first muzzle to the target, not
                            // from the hit point.
                            var directionToShoot = Vector3.Normalize(target.transform.position - sourcePosition);
                            if (isKnockbackWeapon)
                            {
                                var horizontalPower = directionToShoot * knockbackHorizontalPower;
                                var power = new Vector3(horizontalPower.x, knockbackVerticalPower, horizontalPower.z);
                                // Headshots deal twice ResultDamage (for example, 30 becomes 60)
                                // and report DEFAULT_HEADSHOT instead of attackMethodToShow.
                                if(isHit)
                                {
                                    ch.ReceiveAttack(ownerInventory.OwnerPlayer, ownerState.characterIndex, WeaponIndex, ResultDamage * 2, ResultCriticalChance, ResultPenetrationRatio, directionToShoot, power, ccToGive, ccDuration, AttackMethod.DEFAULT_HEADSHOT);
                                }
                                else ch.ReceiveAttack(ownerInventory.OwnerPlayer, ownerState.characterIndex, WeaponIndex, ResultDamage, ResultCriticalChance, ResultPenetrationRatio, directionToShoot, power, ccToGive, ccDuration, attackMethodToShow);
                            }
                            else
                            {
                                if (isHit)
                                {
                                    ch.ReceiveAttack(ownerInventory.OwnerPlayer, ownerState.characterIndex, WeaponIndex, ResultDamage * 2, ResultCriticalChance, ResultPenetrationRatio, directionToShoot, Vector3.zero, ccToGive, ccDuration, AttackMethod.DEFAULT_HEADSHOT);
                                }
                                else ch.ReceiveAttack(ownerInventory.OwnerPlayer, ownerState.characterIndex, WeaponIndex, ResultDamage, ResultCriticalChance, ResultPenetrationRatio, directionToShoot, Vector3.zero, ccToGive, ccDuration, attackMethodToShow);
                            }

                            //무기 특수 기능
                            if (isPullWeapon)
                            {
                                // Always pulls toward the firing character; this weapon has no
                                // pullToProjectile choice.
                                var comp = ch.GetComponent<CharacterMovement>();
                                comp.ReceiveMovementCommand(ownerState.transform.position, RemoteMovementCommandType.TRAP);
                            }
                        }
                    }
                    else
                    {
                        //handling turrets
                        var th = target.GetComponent<TurretHealth>();
                        if (th != null)
                        {
                            var turretOwnerTeam = th.OwnerTeam;
                            // Hits enemy turrets, all turrets for a teamless owner, and turrets
                            // sharing the owner's team component. The owner's own turrets take
                            // fixTurretPower when it is nonzero.
                            if (ownerTeam.Team == CharacterTeamType.NONE || ownerTeam.Team != turretOwnerTeam.Team || ownerTeam == turretOwnerTeam)
                            {
                                if (th.OwnerState == ownerState && fixTurretPower != 0)
                                {
                                    th.ReceiveAttack(ownerInventory.OwnerPlayer, ownerState.characterIndex, WeaponIndex, fixTurretPower, ResultCriticalChance, attackMethodToShow);
                                }
                                else th.ReceiveAttack(ownerInventory.OwnerPlayer, ownerState.characterIndex, WeaponIndex, ResultDamage, ResultCriticalChance, attackMethodToShow);
                            }
                        }
                    }
                }
            }
        }

        base.Attack();

        // Returns the first muzzle's position and the aim direction before any per-muzzle
        // rotation.
        return (sourcePosition, sourceDirection);
    }

    /// <summary>
    /// Draws the shot without dealing damage: one muzzle flash and one ray per muzzle, waiting
    /// timeBetweenShotsInBurst between them when it is nonzero.
    /// </summary>
    protected override IEnumerator GenerateProjectileCoroutine(Vector3 weaponPosition, Vector3 weaponDirection)
    {
        if (ProjectilePrefab != null)
        {
            var muzzlesToUse = muzzles;
            if (muzzlesOverrided != null) muzzlesToUse = muzzlesOverrided;

            foreach (var muzzle in muzzlesToUse)
            {
                var directionToUse = weaponDirection;
                if (muzzlesToUse.Count > 1) directionToUse = Quaternion.LookRotation(directionToUse) * muzzle.localRotation * Vector3.forward;

                RaycastHit targetToHit = new RaycastHit();
                // Casts on every layer, unlike the masked casts in Attack, so the drawn ray can
                // end on a different surface than the one that took damage. The nearest hit that
                // is not one of the owner's own barriers is kept.
                var rays = new List<RaycastHit>(Physics.RaycastAll(weaponPosition, directionToUse, 100f)).OrderBy(n => n.distance);
                foreach (var ray in rays)
                {
                    if (!(ray.transform.gameObject.layer == barrierLayer && ray.transform.GetComponent<Barrier>() != null && ray.transform.GetComponent<Barrier>().OwnerHealth == ownerHealth))
                    {
                        targetToHit = ray;
                        break;
                    }
                }

                // Aims the effects at the actual hit point when there is one, so the ray lines up
                // with the surface it ends on.
                var actualDirectionOfParticles = targetToHit.transform != null ? (targetToHit.point - weaponPosition).normalized : directionToUse;

                // The integer Random.Range excludes its upper bound, so any flash in the list can
                // be chosen; the list must not be empty.
                var randomMuzzleFlashIndex = Random.Range(0, weaponMuzzleFlashPrefabs.Count);
                var newMuzzleFlashTransform = QuickPool.PoolsManager.Spawn(weaponMuzzleFlashPrefabs[randomMuzzleFlashIndex].gameObject, weaponPosition, Quaternion.LookRotation(actualDirectionOfParticles)).transform;

                var newRayTransform = QuickPool.PoolsManager.Spawn(ProjectilePrefab.gameObject, weaponPosition, Quaternion.LookRotation(actualDirectionOfParticles)).transform;
                var newRayComponent = newRayTransform.GetComponent<ProjectileRay>();
                // Puts the ray's centre half its size ahead, so its back sits at weaponPosition.
                newRayTransform.position = (actualDirectionOfParticles) * newRayComponent.projectileSize / 2f + weaponPosition;
                newRayTransform.rotation = Quaternion.LookRotation(actualDirectionOfParticles);

                if(targetToHit.transform != null)
                {
                    //ray that can hit a target
                    var garbageDistance = Vector3.Distance(weaponPosition, targetToHit.point);
                    // Only a ray whose hit lies farther than its own size travels; nearer hits
                    // give life 0.
                    if (garbageDistance > newRayComponent.projectileSize)
                    {
                        //ray had enough time to be accumulated
                        var actualDistance = Vector3.Distance(newRayTransform.position + actualDirectionOfParticles * (newRayComponent.projectileSize / 2), targetToHit.point);
                        newRayComponent.life = actualDistance / newRayComponent.Speed;
                        newRayComponent.intendedStopPosition = newRayTransform.position + actualDirectionOfParticles * actualDistance;
                    }
                    else
                    {
                        //sometimes, ray cannot be accumulated as it is too small, in that case, make it disappear
                        newRayComponent.life = 0;
                    }
                } 
                else
                {
                    //ray that will hit nothing
                    newRayComponent.life = 1;
                    // A miss travels for one second, so its stop point lies Speed units ahead.
                    newRayComponent.intendedStopPosition = newRayTransform.position + 1f * actualDirectionOfParticles * newRayComponent.Speed;
                }

                if (targetToHit.transform != null)
                {
                    // The hit data tells the ray where and on what layer to show its impact
                    // effect.
                    newRayComponent.hitTransform = targetToHit.transform;
                    newRayComponent.hitPosition = targetToHit.point;
                    newRayComponent.normalOfHit = targetToHit.normal;
                    newRayComponent.LayerOfHit = targetToHit.transform.gameObject.layer;
                    newRayComponent.showHitEffect = true;
                } else
                {
                    newRayComponent.showHitEffect = false;
                }

                newRayComponent.FiringCharacter = ownerInventory;
                if (timeBetweenShotsInBurst != 0)
                    yield return new WaitForSeconds(timeBetweenShotsInBurst);
            }
        }
    }
}
