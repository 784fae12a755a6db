/*
 * Each frame, this checks whether the local player's character should fire its weapon on its own
 * and exposes the outcome as read-only flags. It reads the character from the Photon player's
 * TagObject and fetches its components once, only when a cached reference is null. A chain of
 * checks then runs in order: connection, player object, equipped weapon, alive state, an aim
 * target and team rules. Any failing check clears both flags and returns early. Otherwise it
 * measures the distance to the target, compares it with the weapon's sight range, and calls
 * UseWeapon when in range and the character is free to act.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class AutoFireController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake with no check, so if several instances exist, the one that woke last is
    /// exposed.
    /// </summary>
    public static AutoFireController Instance;

    private CharacterState targetState;
    private CharacterInventory targetInventory;
    private CharacterMovement targetMovement;
    private CharacterCC targetCC;
    private CharacterAim targetAim;
    private CharacterTeam targetTeam;

    [SerializeField]
    [ReadOnly]
    private bool isTargeting = false;

    public bool IsTargeting
    {
        get { return isTargeting; }
    }

    [SerializeField]
    [ReadOnly]
    private float targetDistance = -1f;

    public float TargetDistance
    {
        get { return targetDistance; }
    }

    [SerializeField]
    [ReadOnly]
    private bool isInRange;

    public bool IsInRange
    {
        get { return isInRange; }
    }

    private void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        if (!PhotonNetwork.connected)
        {
            isTargeting = false;
            isInRange = false;

            return;
        }

        if (PhotonNetwork.player == null
            || PhotonNetwork.player.TagObject == null)
        {
            isTargeting = false;
            isInRange = false;

            return;
        }

        if (targetState == null)
            targetState = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterState>();

        if (targetInventory == null)
            targetInventory = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterInventory>();

        // The weapon check comes before the remaining components are fetched, so those lookups
        // happen only once a weapon is equipped.
        if (targetInventory.CurrentWeapon == null)
        {
            isTargeting = false;
            isInRange = false;

            return;
        }

        if (targetMovement == null)
            targetMovement = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterMovement>();

        if (targetCC == null)
            targetCC = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterCC>();

        if (targetAim == null)
            targetAim = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterAim>();

        if (targetTeam == null)
            targetTeam = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterTeam>();

        if (targetState.CurrentState != CharacterStateType.ALIVE)
        {
            isTargeting = false;
            isInRange = false;

            return;
        }

        if (targetAim.AimingTarget == null)
        {
            isTargeting = false;
            isInRange = false;
            return;
        }

        // An ally target blocks auto fire only when the weapon cannot heal. A team of NONE never
        // counts as an ally, so two NONE characters still fire at each other.
        var aimingTargetTeam = targetAim.AimingTarget.GetComponent<CharacterTeam>();
        if (aimingTargetTeam != null)
        {
            if (targetTeam.Team != CharacterTeamType.NONE && targetTeam.Team == aimingTargetTeam.Team)
            {
                if (targetInventory.CurrentWeapon.HealAllyPower == 0f)
                {
                    isTargeting = false;
                    isInRange = false;
                    return;
                }
            }
        }

        var aimingTargetTurretHealth = targetAim.AimingTarget.GetComponent<TurretHealth>();
        CharacterTeam turretOwnerTeam = null;
        if (aimingTargetTurretHealth != null)
        {
            turretOwnerTeam = aimingTargetTurretHealth.OwnerTeam;
        }

        if (turretOwnerTeam != null)
        {
            // The owner is compared by reference first, so a turret owned by this same character
            // passes through and can be targeted. Only turrets owned by a different teammate are
            // skipped.
            if (targetTeam != turretOwnerTeam)
            {
                if (targetTeam.Team != CharacterTeamType.NONE && targetTeam.Team == turretOwnerTeam.Team)
                {
                    isTargeting = false;
                    isInRange = false;
                    return;
                }
            }
        }

        isTargeting = true;

        targetDistance = Vector3.Distance(targetAim.AimingTarget.position, targetInventory.transform.position);

        // The comparison is inclusive, so a distance of 10 with a sight range of 10 counts as in
        // range.
        if (targetDistance <= targetInventory.CurrentWeapon.ResultSightRange)
        {
            isInRange = true;
        }
        else
        {
            isInRange = false;
        }

        // Being trapped or fainted stops the shot but leaves isTargeting and isInRange set.
        if (isInRange == true
        && targetMovement.IsTrapped == false
        && targetCC.IsCCEnabled(CCType.CC_FAINT) == false)
        {
            targetInventory.UseWeapon();
        }
    }
}
