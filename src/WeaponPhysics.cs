/*
 * Fires networked physics projectiles. Only the client owning the firing character creates them,
 * using PhotonNetwork.Instantiate, and launches each one slightly upward under gravity while
 * listening for its explosion and despawn. OnProjectileExplode applies the same team rules for
 * damage, healing, knockback, pull and turrets as the missile weapon, except that allies are given
 * armor before healing. OnNeedForDespawnProjectile destroys the projectile across the network.
 */
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeaponPhysics : Weapon
{
    /// <summary>
    /// Returns the first muzzle's position together with either the direction to the owner's aiming
    /// point or that muzzle's forward axis. muzzlesOverrided replaces muzzles when it is set.
    /// </summary>
    protected override (Vector3, Vector3) Attack()//이미 목표를 조준 중인 상태에서 이 함수 불림.
    {
        var muzzlesToUse = muzzles;
        if (muzzlesOverrided != null) muzzlesToUse = muzzlesOverrided;

        base.Attack();
        return (muzzlesToUse[0].position, overrideDirectionByOwner ?
                                        (ownerInventory.AimToUse.AimingPoint.position - muzzlesToUse[0].position).normalized :
                                        muzzlesToUse[0].transform.forward);
    }
    protected override IEnumerator GenerateProjectileCoroutine(Vector3 weaponPosition, Vector3 weaponDirection)
    {
        // Other clients spawn nothing here; network instantiation replicates the projectile to
        // them.
        if (ProjectilePrefab != null && ownerInventory.photonView.owner == PhotonNetwork.player)
        {
            var muzzlesToUse = muzzles;
            if (muzzlesOverrided != null) muzzlesToUse = muzzlesOverrided;

            foreach (var muzzle in muzzlesToUse)
            {
                var directionToUse = weaponDirection;
                // Multi-muzzle shots are spread by each muzzle's local rotation, and each
                // projectile starts at its own muzzle position.
                if (muzzlesToUse.Count > 1) directionToUse = Quaternion.LookRotation(directionToUse) * muzzle.localRotation * Vector3.forward;

                // The instantiation data carries the firing character's index and its team as an
                // int, so the projectile can read them on every client.
                var newProjectileTransform = PhotonNetwork.Instantiate(ProjectilePrefab.name, muzzle.position, RemoveXAngle(Quaternion.LookRotation(directionToUse)), 0, new object[] {ownerState.characterIndex, ((int)ownerTeam.Team)}).transform;
                var newProjectileComponent = newProjectileTransform.GetComponent<ProjectilePhysics>();
                // Tilts the launch upward by adding 0.25 of world-up and renormalising. A level
                // (0, 0, 1) becomes about (0, 0.243, 0.970), roughly 14 degrees up.
                var realDirection = (directionToUse.normalized + Vector3.up * 0.25f).normalized;
                // Starts the projectile half its size ahead along the tilted launch direction.
                newProjectileTransform.position = realDirection * newProjectileComponent.projectileSize / 2f + muzzle.position;
                newProjectileTransform.rotation = RemoveXAngle(Quaternion.LookRotation(directionToUse));
                // Fixed three-second life; this weapon has no setting for it.
                newProjectileComponent.life = 3f;
                newProjectileComponent.FiringCharacter = ownerInventory;
                
                // Both handlers are attached only here, on the owning client, so blast effects and
                // the network destroy each run once.
                newProjectileComponent.DieEvent += OnProjectileExplode;
                newProjectileComponent.NeedForDespawnEvent += OnNeedForDespawnProjectile;

                // The object was moved after it was created, so clearing its trail avoids a streak
                // from the spawn point.
                if (newProjectileComponent.GetComponent<TrailRenderer>() != null)
                    newProjectileComponent.GetComponent<TrailRenderer>().Clear();
                var rb = newProjectileTransform.GetComponent<Rigidbody>();
                // Hands motion over to physics: gravity is on and the initial velocity is Speed
                // along the tilted direction.
                rb.isKinematic = false;
                rb.useGravity = true;
                rb.velocity = newProjectileComponent.Speed * realDirection;

                // A value of zero launches every muzzle in one frame.
                if (timeBetweenShotsInBurst != 0)
                    yield return new WaitForSeconds(timeBetweenShotsInBurst);
            }
        }
    }
    /// <summary>
    /// Applies the blast to reachable colliders on the character-collider mask within range. It
    /// returns early if the firing character has been destroyed, since the calls below read it.
    /// </summary>
    protected override void OnProjectileExplode(Vector3 positionOfExplosion)
    {
        if (ownerState == null || ownerState.gameObject == null)
        {
            return;
        }

        var cols = Physics.OverlapSphere(positionOfExplosion, range, layerMaskForCharacterCollider);
        foreach (var col in cols)
        {
            if (!CheckReachable(positionOfExplosion, Vector3.zero, col.transform, Vector3.up * 1.0f)) continue;
            var ch = col.GetComponent<CharacterHealth>();

            if (ch != null) //캐릭터에게 데미지
            {
                var otherTeam = col.GetComponent<CharacterTeam>();
                if (ownerTeam.Team != CharacterTeamType.NONE && ownerTeam.Team == otherTeam.Team) //팀 동료에게 한정
                {
                    if (healAllyPower != 0) //회복 기작 있을 시
                    {
                        // Sends the amount as armor while AdditionalHp is below MaxAdditionalHP,
                        // and as healing otherwise. This is the reverse of the missile weapon's
                        // order.
                        if (ch.MaxAdditionalHP - ch.AdditionalHp > 0) ch.ReceiveArmor(healAllyPower);
                        else ch.ReceiveHeal(healAllyPower);
                    }
                }
                else if(ownerTeam.Team == CharacterTeamType.NONE || ownerTeam.Team != otherTeam.Team) //상대에게
                {
                    var directionToShoot = Vector3.Normalize(col.transform.position - positionOfExplosion);
                    if (isKnockbackWeapon)
                    {
                        var horizontalPower = directionToShoot * knockbackHorizontalPower;
                        // The horizontal push follows the blast-to-target direction scaled by
                        // knockbackHorizontalPower; the vertical part is knockbackVerticalPower
                        // unchanged.
                        var power = new Vector3(horizontalPower.x, knockbackVerticalPower, horizontalPower.z);
                        ch.ReceiveAttack(ownerInventory.OwnerPlayer, ownerState.characterIndex, WeaponIndex, ResultDamage, ResultCriticalChance, ResultPenetrationRatio, directionToShoot, power, ccToGive, ccDuration, attackMethodToShow);
                    }
                    else
                    {
                        ch.ReceiveAttack(ownerInventory.OwnerPlayer, ownerState.characterIndex, WeaponIndex, ResultDamage, ResultCriticalChance, ResultPenetrationRatio, directionToShoot, Vector3.zero, ccToGive, ccDuration, attackMethodToShow);
                    }

                    //무기 특수 기능
                    if (isPullWeapon)
                    {
                        var comp = col.GetComponent<CharacterMovement>();
                        // The pull goes toward the blast point, or toward the firing character
                        // when pullToProjectile is off.
                        if (pullToProjectile)
                        {
                            comp.ReceiveMovementCommand(positionOfExplosion, RemoteMovementCommandType.TRAP);
                        }
                        else comp.ReceiveMovementCommand(ownerState.transform.position, RemoteMovementCommandType.TRAP);
                    }
                }
            }
            else
            {
                //터렛에게 데미지
                var th = col.GetComponent<TurretHealth>();
                if (th != null)
                {
                    var turretOwnerTeam = th.OwnerTeam;
                    // Hits enemy turrets, every turret for a teamless owner, and turrets with the
                    // owner's own team component. The owner's own turrets take fixTurretPower when
                    // it is nonzero.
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

    /// <summary>
    /// Runs through NeedForDespawnEvent. PhotonNetwork.Destroy removes the projectile on all
    /// clients, and Photon allows this for the owner, which is the only client where this handler
    /// is attached.
    /// </summary>
    void OnNeedForDespawnProjectile(ProjectilePhysics target)
    {
        PhotonNetwork.Destroy(target.gameObject);
    }
}
