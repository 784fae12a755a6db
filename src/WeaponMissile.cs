/*
 * Fires homing missiles. Attack yields the first muzzle's position and the aim direction.
 * GenerateProjectileCoroutine takes such a pair and spawns one pooled missile per muzzle. It can
 * lock each missile onto the best-aligned enemy character or turret inside a cone, and it can give
 * the missile an upward launch speed. On the client that owns the firing character, each missile's
 * DieEvent is routed to OnProjectileExplode, which applies area damage, healing, knockback and
 * pull around the blast.
 */
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WeaponMissile : Weapon
{
    [Title("Missile Weapon Specific")]
    [SerializeField] bool assignTargetOfProjectile = true;
    /// <summary>
    /// Half-angle in degrees of the lock-on cone around each missile's direction. A value of 22.5
    /// gives a cosine of about 0.924, which is the smallest dot product a candidate may have.
    /// </summary>
    [SerializeField] float maxTargetDegree = 22.5f;
    /// <summary>
    /// Copied into each missile's life when it is spawned.
    /// </summary>
    [SerializeField] float lifeOfProjectile = 1.5f;
    /// <summary>
    /// Read only when assignTargetOfProjectile is true.
    /// </summary>
    [SerializeField] bool assignUpSpeedBasedOnDistance = false;

    /// <summary>
    /// Uses muzzlesOverrided in place of muzzles when it is set. At least one muzzle is needed,
    /// since element 0 is read. The direction points at the owner's aiming point when
    /// overrideDirectionByOwner is set, and otherwise along that muzzle's forward axis.
    /// </summary>
    protected override (Vector3, Vector3) Attack() //이미 목표를 조준 중인 상태에서 이 함수 불림.
    {
        var muzzlesToUse = muzzles;
        if (muzzlesOverrided != null)
        {
            muzzlesToUse = muzzlesOverrided;
        }

        base.Attack();
        return 
            (
            muzzlesToUse[0].position,
            overrideDirectionByOwner ? 
            (ownerInventory.AimToUse.AimingPoint.position - muzzlesToUse[0].position).normalized : 
            muzzlesToUse[0].transform.forward
            );
    }
    protected override IEnumerator GenerateProjectileCoroutine(Vector3 weaponPosition, Vector3 weaponDirection)
    {
        if (ProjectilePrefab != null)
        {
            var muzzlesToUse = muzzles;
            if (muzzlesOverrided != null) muzzlesToUse = muzzlesOverrided;

            // Computed once, so each candidate needs only a dot product compared against this
            // cosine rather than an angle.
            var cosineOfMaxTargetDegree = Mathf.Cos(maxTargetDegree * Mathf.PI / 180f);

            foreach (var muzzle in muzzlesToUse)
            {
                var directionToUse = weaponDirection;
                // With several muzzles, each muzzle's local rotation is applied on top of the aim
                // direction to fan the shots out. A single muzzle fires straight along
                // weaponDirection. Every missile still spawns at weaponPosition, not at its own
                // muzzle.
                if (muzzlesToUse.Count > 1) directionToUse = Quaternion.LookRotation(directionToUse) * muzzle.localRotation * Vector3.forward;
                var newProjectileTransform = QuickPool.PoolsManager.Spawn(ProjectilePrefab.gameObject, weaponPosition, Quaternion.LookRotation(directionToUse)).transform;
                var newProjectileComponent = newProjectileTransform.GetComponent<ProjectileMissile>();
                // Moves the missile forward by half its size so its rear starts at the firing
                // point; for example, size 1 puts its centre 0.5 units ahead.
                newProjectileTransform.position = (directionToUse) * newProjectileComponent.projectileSize / 2f + weaponPosition;
                newProjectileTransform.rotation = Quaternion.LookRotation(directionToUse);
                newProjectileComponent.life = lifeOfProjectile;
                newProjectileComponent.FiringCharacter = ownerInventory;
                newProjectileComponent.Origin = muzzle;

                if (assignTargetOfProjectile)
                {
                    Transform target = null;
                    // Best dot product found so far. A candidate must beat both the cone cosine
                    // and this value, so the chosen target is the one closest to the missile's
                    // direction. An equal later score replaces an earlier one.
                    float maxDegree = float.MinValue;
                    foreach (var cs in CharacterState.CharacterStateList)
                    {
                        // Measured from the owner's position, not from the muzzle, against this
                        // missile's own direction.
                        var degree = Vector3.Dot((cs.transform.position - ownerInventory.transform.position).normalized, directionToUse);
                        if (degree < cosineOfMaxTargetDegree || degree < maxDegree) continue;
                        var csOfOther = cs.GetComponent<CharacterState>();
                        if (csOfOther != ownerState && csOfOther.CurrentState == CharacterStateType.ALIVE)
                        {
                            // Enemies always qualify, and so does anyone when the owner has no
                            // team. Teammates qualify only when the weapon heals allies.
                            if (ownerTeam.Team == CharacterTeamType.NONE || ownerTeam.Team != cs.GetComponent<CharacterTeam>().Team || healAllyPower != 0)
                            {
                                target = cs.transform;
                                maxDegree = degree;
                            }
                        }
                    }
                    // Turrets compete against the same maxDegree as characters, so a
                    // better-aligned enemy turret replaces a character target. Turrets on the
                    // owner's team are never picked, even by healing weapons.
                    foreach (var th in TurretHealth.TurretHealthList)
                    {
                        var degree = Vector3.Dot((th.transform.position - ownerInventory.transform.position).normalized, directionToUse);
                        if (degree < cosineOfMaxTargetDegree || degree < maxDegree) continue;

                        if (ownerTeam.Team == CharacterTeamType.NONE || ownerTeam.Team != th.OwnerTeam.Team)
                        {
                            target = th.transform;
                            maxDegree = degree;
                        }
                    }
                    // Always assigned, so any earlier target is cleared when nothing qualifies.
                    if (target != null)
                        newProjectileComponent.TargetTransform = target;
                    else
                        newProjectileComponent.TargetTransform = null;

                    if (assignUpSpeedBasedOnDistance)
                    {
                        // Horizontal distance from the firing point to the aim point, floored at
                        // 2.5.
                        var distance = Vector3.Magnitude(
                            Vector3.ProjectOnPlane(ownerAim.AimingPoint.position - weaponPosition, Vector3.up));
                        distance = Mathf.Max(2.5f, distance);

                        // Sets the vertical speed that gravity reverses over the flight time
                        // distance / Speed, so the missile returns to launch height at the aim
                        // point. With gravity −9.81, distance 10 and Speed 20, this is 4.905 × 0.5
                        // ≈ 2.45 upward.
                        newProjectileComponent.UpVelocity = new Vector3(0, Physics.gravity.y / -2 * (distance / newProjectileComponent.Speed), 0);
                    }
                }

                // Only the client owning the firing character listens for the explosion, so damage
                // and healing are applied there, while missiles are spawned wherever this
                // coroutine runs.
                if (ownerInventory.photonView.owner == PhotonNetwork.player)
                {
                    newProjectileComponent.DieEvent += OnProjectileExplode;
                }
                // A value of zero fires every muzzle in the same frame; otherwise each further
                // missile waits this long.
                if (timeBetweenShotsInBurst != 0)
                    yield return new WaitForSeconds(timeBetweenShotsInBurst);
            }
        }
    }
    /// <summary>
    /// Handles a missile's blast. Every collider on the character-collider mask within range that
    /// passes CheckReachable is sorted into ally, enemy or turret.
    /// </summary>
    protected override void OnProjectileExplode(Vector3 positionOfExplosion)
    {
        // Stops once the firing character is gone, since the calls below read ownerState. Unity's
        // == treats destroyed objects as null.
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
                        // Restores HP while any is missing; at full HP the same amount goes to
                        // armor instead.
                        if (ch.MaxHP - ch.Hp > 0) ch.ReceiveHeal(healAllyPower);
                        else ch.ReceiveArmor(healAllyPower);
                    }
                }
                else if (ownerTeam.Team == CharacterTeamType.NONE || ownerTeam.Team != otherTeam.Team) //상대에게
                {
                    var directionToShoot = Vector3.Normalize(col.transform.position - positionOfExplosion);
                    if (isKnockbackWeapon)
                    {
                        // Knockback keeps the horizontal part of the push direction and adds a
                        // fixed vertical part. For example, direction (0.6, 0, 0.8) with
                        // horizontal power 10 and vertical power 5 gives (6, 5, 8).
                        var horizontalPower = directionToShoot * knockbackHorizontalPower;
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
                        // Pulls the victim toward the blast point, or toward the firing character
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
                    // Hits enemy turrets, any turret when the owner has no team, and turrets
                    // sharing the owner's exact CharacterTeam component. A teammate's turret is
                    // skipped.
                    if (ownerTeam.Team == CharacterTeamType.NONE || ownerTeam.Team != turretOwnerTeam.Team || ownerTeam == turretOwnerTeam)
                    {
                        // A turret belonging to this character takes fixTurretPower instead of
                        // ResultDamage when fixTurretPower is nonzero.
                        if(th.OwnerState == ownerState && fixTurretPower != 0)
                        {
                            th.ReceiveAttack(ownerInventory.OwnerPlayer, ownerState.characterIndex, WeaponIndex, fixTurretPower, ResultCriticalChance, attackMethodToShow);
                        }
                        else
                        {
                            th.ReceiveAttack(ownerInventory.OwnerPlayer, ownerState.characterIndex, WeaponIndex, ResultDamage, ResultCriticalChance, attackMethodToShow);
                        }
                    }
                }
            }
        }
    }
}
