/*
 * Implements a close-range weapon that damages, heals or repairs whatever is within reach in front
 * of the owner, and spawns short-lived visual projectiles. Attack tests a sphere of radius range
 * around the first muzzle, filters out the owner, unreachable and behind-the-owner colliders, and
 * applies team-based effects to characters and turrets. It returns that muzzle position and the
 * swing direction, which the firing flow passes on to GenerateProjectileCoroutine to place one
 * pooled projectile per muzzle, parented to the owner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using QuickPool;


public class WeaponMelee : Weapon
{
    [SerializeField]
    private float lifeOfProjectile = 0.75f;
    [SerializeField,Title("Melee Weapon Specific", null, TitleAlignments.Left)]
    private bool adjustProjectileDirection = false;

    protected override (Vector3, Vector3) Attack()
    {
        var muzzlesToUse = muzzles;
        if (muzzlesOverrided != null)
        {
            muzzlesToUse = muzzlesOverrided;
        }

        // The direction points from the first muzzle to the owner's aim point when overridden by
        // the owner, else along the muzzle's forward axis.
        var resultFireDirection = overrideDirectionByOwner == true ? (ownerInventory.AimToUse.AimingPoint.position - muzzlesToUse[0].position).normalized : muzzlesToUse[0].transform.forward;
        Vector3 firingPosition = muzzlesToUse[0].position;

        foreach (Transform eachMuzzle in muzzlesToUse)
        {

            // The sphere is centred on the first muzzle and is tested only once per swing.
            Collider[] hitColliders = Physics.OverlapSphere(firingPosition, range, layerMaskForCharacterCollider);
            foreach (Collider eachCollider in hitColliders)
            {
                // Reachability aims one unit above the collider's origin, so a wall between the
                // muzzle and target blocks the hit.
                if (CheckReachable(firingPosition, Vector3.zero, eachCollider.transform, Vector3.up * 1f) == true)
                {
                    if (eachCollider.transform == ownerInventory.transform)
                    {
                        continue;
                    }

                    // A negative dot product means the collider is behind the owner's facing, so
                    // it is skipped.
                    if (Vector3.Dot((eachCollider.transform.position - ownerInventory.transform.position), ownerInventory.transform.forward) < 0)
                    {
                        continue;
                    }

                    CharacterHealth targetHealth = eachCollider.GetComponent<CharacterHealth>();
                    if (targetHealth != null)
                    {
                        var otherTeam = eachCollider.GetComponent<CharacterTeam>();
                        // Same non-NONE team counts as an ally; NONE-team owners treat every
                        // character as an enemy.
                        if (ownerTeam.Team != CharacterTeamType.NONE && ownerTeam.Team == otherTeam.Team)
                        {
                            //Ally
                            if (healAllyPower != 0)
                            {
                                //Heal
                                if(targetHealth.MaxAdditionalHP - targetHealth.AdditionalHp > 0)
                                {
                                    targetHealth.ReceiveArmor(healAllyPower);
                                }
                                else
                                {
                                    targetHealth.ReceiveHeal(healAllyPower);
                                }
                            }
                        }
                        else
                        {
                        //Enemy
                            var knockbackDirection = Vector3.Normalize(eachCollider.transform.position - firingPosition);

                            if (isKnockbackWeapon == true)
                            {
                                Vector3 horizontalKnockbackPower = knockbackDirection * knockbackHorizontalPower;
                                // Knockback is the horizontal push along the direction from the
                                // muzzle, with its vertical part replaced by the fixed upward
                                // power.
                                horizontalKnockbackPower = new Vector3(horizontalKnockbackPower.x, knockbackVerticalPower, horizontalKnockbackPower.z);
                                targetHealth.ReceiveAttack(ownerInventory.OwnerPlayer, ownerState.characterIndex, WeaponIndex, ResultDamage, ResultCriticalChance, ResultPenetrationRatio, knockbackDirection, horizontalKnockbackPower, ccToGive, ccDuration, attackMethodToShow);
                            }
                            else
                            {
                                targetHealth.ReceiveAttack(ownerInventory.OwnerPlayer, ownerState.characterIndex, WeaponIndex, ResultDamage, ResultCriticalChance, ResultPenetrationRatio, knockbackDirection, Vector3.zero, ccToGive, ccDuration, attackMethodToShow);
                            }
                            

                        }


                    }
                    else
                    {
                        TurretHealth targetTurretHealth = eachCollider.GetComponent<TurretHealth>();
                        if (targetTurretHealth != null)
                        {
                            var otherTeam = targetTurretHealth.OwnerTeam;
                            // Turrets are hit when the owner has no team, belongs to another team,
                            // or is the very same team component as the turret's owner, which is
                            // the owner's own turret.
                            if (ownerTeam.Team == CharacterTeamType.NONE || ownerTeam.Team != otherTeam.Team || ownerTeam == otherTeam)
                            {
                                // On the owner's own turret, a non-zero repair perk passes its
                                // power as the amount instead of weapon damage; with no perk, the
                                // own turret takes normal damage.
                                if (targetTurretHealth.OwnerState == ownerState && fixTurretPower != 0)
                                {
                                    //fix turret
                                    targetTurretHealth.ReceiveAttack(ownerInventory.OwnerPlayer, ownerState.characterIndex, WeaponIndex, fixTurretPower, ResultCriticalChance, attackMethodToShow);
                                }
                                else
                                {
                                    //attack turret
                                    targetTurretHealth.ReceiveAttack(ownerInventory.OwnerPlayer, ownerState.characterIndex, WeaponIndex, ResultDamage, ResultCriticalChance, attackMethodToShow);
                                }

                            }



                        }
                    }

                }


            }
            // Breaking after the first pass makes the sphere test and hits happen once per swing
            // regardless of muzzle count.
            break;
        }


        base.Attack();
        return (firingPosition, resultFireDirection);
    }

    protected override IEnumerator GenerateProjectileCoroutine(Vector3 weaponPosition, Vector3 weaponDirection)
    {
        if(ProjectilePrefab != null)
        {
            var muzzlesToUse = muzzles;
            if (muzzlesOverrided != null)
            {
                muzzlesToUse = muzzlesOverrided;
            }
            foreach (Transform eachMuzzle in muzzlesToUse)
            {
                var fireDirection = weaponDirection;
                // With several muzzles, each one's local rotation fans its direction out from the
                // base swing direction.
                if (muzzlesToUse.Count > 1)
                {
                    fireDirection = Quaternion.LookRotation(fireDirection) * eachMuzzle.localRotation * (Vector3.forward);
                }

                RaycastHit hit;
                // The ray uses the default layer mask and the weapon's range; a hit both bends the
                // projectile's direction to the hit point and supplies the hit effect data.
                Physics.Raycast(weaponPosition, fireDirection, out hit, range);
                Vector3 fireDirectionResult;
                if (hit.transform != null)
                {
                    fireDirectionResult = (hit.point - weaponPosition).normalized;
                }
                else
                {
                    fireDirectionResult = fireDirection;
                }

                // Every projectile spawns at the passed position, the first muzzle, not at its own
                // muzzle.
                GameObject projectileObject = PoolsManager.Spawn(ProjectilePrefab.gameObject, weaponPosition, eachMuzzle.rotation);
                ProjectileMelee projectileMelee = projectileObject.GetComponent<ProjectileMelee>();
                projectileMelee.projectileSize = range;
                projectileObject.transform.position = weaponPosition;
                if(adjustProjectileDirection == true)
                {
                    projectileObject.transform.rotation = Quaternion.LookRotation(fireDirectionResult);
                }
                else
                {
                    projectileObject.transform.rotation = eachMuzzle.rotation;
                }

                projectileMelee.life = lifeOfProjectile;
                projectileMelee.FiringCharacter = ownerInventory;

                if (hit.transform != null)
                {
                    projectileMelee.hitPosition = hit.point;
                    projectileMelee.normalOfHit = hit.normal;
                    projectileMelee.LayerOfHit = hit.transform.gameObject.layer;
                    projectileMelee.showHitEffect = true;
                }
                else
                {
                    projectileMelee.showHitEffect = false;
                }


                // Parenting to the owner makes the projectile follow the character during its
                // short life.
                projectileObject.transform.parent = ownerInventory.transform;
                // Yielding here spreads spawns over frames: with two muzzles the second projectile
                // appears one frame after the first.
                yield return null;
            }
        }
    }
}
