/*
 * Aims and fires a turret for the client that owns it. One coroutine picks the nearest reachable
 * enemy every second, and another tries to fire every ResultCoolTime seconds. Update turns the
 * head around the vertical axis and tilts the gun toward the current target. A successful TryShoot
 * is sent by RPC to all clients, and each of them spawns the projectile. If the weapon owner is no
 * longer ALIVE, the turret is destroyed through TurretHealth.
 */
using System.Collections;
using Sirenix.OdinInspector;
using UnityEngine;

public class TurretAttackMovement : Photon.PunBehaviour {
    private static string rpcUseWeaponAnimationAndEffect = "RPCUseWeaponAnimationAndEffect";

    /// <summary>
    /// The farthest distance, in world units, at which a character can be picked as a target.
    /// </summary>
    [SerializeField] protected float sight = 10f;

    [SerializeField] private Weapon weapon;

    [SerializeField] private Transform turretHead;
    [SerializeField] private Transform turretGun;

    Quaternion targetRotation;

    PhotonPlayer ownerPlayer;
    int ownerCharacterIndex;

    [SerializeField] [ReadOnly] CharacterState ownerState;
    [SerializeField] [ReadOnly] CharacterTeam ownerTeam;

    [SerializeField] [ReadOnly] CharacterState currentTarget;

    TurretHealth turretHealth;

    public PhotonPlayer OwnerPlayer => ownerPlayer;
    public int OwnerCharacterIndex => ownerCharacterIndex;

    public override void OnPhotonInstantiate(PhotonMessageInfo info) {
        ownerPlayer = photonView.owner;
        ownerCharacterIndex = (int) photonView.instantiationData[0];
        ownerState = CharacterState.GetCharacterWithPlayerAndCharacterIndex(ownerPlayer, ownerCharacterIndex);
        // Update and both coroutines read weapon.OwnerState, which is why the weapon needs its
        // owner assigned here.
        weapon.AssignOwner(ownerState.transform);
        ownerTeam = ownerState.GetComponent<CharacterTeam>();

        targetRotation = Quaternion.Euler(0, 0, 0);
    }

    void Awake() {
        turretHealth = GetComponent<TurretHealth>();
    }

    void Start() {
        if (!photonView.isMine)
            return;

        StartCoroutine(TryFindTargetCoroutine());
        StartCoroutine(TryUseWeaponCoroutine());
    }

    void Update() {
        if (!photonView.isMine)
            return;

        if (turretHealth.IsDestroying)
            return;

        if (weapon == null)
            return;

        if (weapon.OwnerState.CurrentState != CharacterStateType.ALIVE) {
            turretHealth.Die();

            return;
        }

        if (currentTarget != null) {
            // At 60 frames per second the blend factor is 0.25 per frame. Slerp clamps it to 1 on
            // slow frames.
            var lerp = Time.deltaTime * 15;

            var direction = currentTarget.transform.position - transform.position;
            // The vertical offset in world units is clamped to the range -30 to 45. For example, a
            // target 100 units above gives 45 as the height used for aiming.
            direction = new Vector3(
                                    direction.x,
                                    Mathf.Clamp(direction.y, -30, 45),
                                    direction.z);

            targetRotation = Quaternion.Slerp(targetRotation, Quaternion.LookRotation(direction), lerp);

            // The head takes only the world yaw and the gun only the local pitch, so together they
            // point the barrel.
            turretHead.transform.rotation = Quaternion.Euler(0f, targetRotation.eulerAngles.y, 0f);
            turretGun.transform.localRotation =
                    Quaternion.Euler(targetRotation.eulerAngles.x, 0f, 0f);
        }
    }

    void TryFindTarget() {
        if (!photonView.isMine)
            return;

        if (turretHealth.IsDestroying)
            return;

        if (weapon.OwnerState.CurrentState != CharacterStateType.ALIVE) {
            currentTarget = null;

            return;
        }

        // currentSightRange shrinks to each accepted distance, so the loop ends with the closest
        // reachable enemy in sight. If there is none, the target becomes null.
        CharacterState targetState = null;
        var currentSightRange = sight;

        foreach (var target in CharacterState.CharacterStateList) {
            if (target == weapon.OwnerState)
                continue;

            if (target.CurrentState != CharacterStateType.ALIVE)
                continue;

            if (ownerTeam.Team != CharacterTeamType.NONE
                && ownerTeam.Team == target.GetComponent<CharacterTeam>().Team)
                continue;

            var distance = Vector3.Distance(transform.position, target.transform.position);

            if (distance > currentSightRange)
                continue;

            // Checks line of sight from 0.5 above the turret to 1 above the candidate.
            if (!weapon.CheckReachable(transform.position, Vector3.up * .5f, target.transform, Vector3.up))
                continue;

            targetState = target;
            currentSightRange = distance;
        }

        currentTarget = targetState;
    }

    IEnumerator TryFindTargetCoroutine() {
        while (true) {
            // The first search happens only after one second, so the turret has no target before
            // then.
            yield return new WaitForSeconds(1);

            TryFindTarget();
        }
    }

    void TryUseWeapon() {
        if (!photonView.isMine)
            return;

        if (turretHealth.IsDestroying)
            return;

        if (weapon.OwnerState.CurrentState != CharacterStateType.ALIVE)
            return;

        if (currentTarget == null)
            return;

        // Reachability is checked again at firing time, because the target may have moved since it
        // was picked.
        if (weapon.CheckReachable(transform.position, Vector3.up * .5f, currentTarget.transform, Vector3.up)) {
            var result = weapon.TryShoot(false);

            if (result.Item1) {
                // Item2 and Item3 are the projectile position and direction. PhotonTargets.All
                // includes the sender.
                photonView.RPC(rpcUseWeaponAnimationAndEffect, PhotonTargets.All,
                               result.Item2, result.Item3);
            }
        }
    }

    IEnumerator TryUseWeaponCoroutine() {
        while (true) {
            // The cooldown is read on every loop, so a change to it takes effect on the next
            // cycle.
            yield return new WaitForSeconds(weapon.ResultCoolTime);
            TryUseWeapon();
        }
    }

    [PunRPC]
    void RPCUseWeaponAnimationAndEffect(Vector3 position, Vector3 direction) {
        weapon.GenerateProjectile(position, direction);
    }
}
