/*
 * Movement-type skills chosen by type: toggling aim zoom, a jetpack launch, a dash, a roll,
 * swapping between weapons 0 and 1, and a swap followed by a short-range hit. TryUseSkill is
 * overridden so the zoom skill can be used again while zoomed, even during cooldown, to switch the
 * zoom off. Here the cooldown depends on onTime rather than on UseSkill's success flag, and a zoom
 * skill with negative onTime only begins cooling when the zoom is switched off. UseSkill acts
 * through the owner's components and, for the attacking swap, schedules AttackAfter.
 */
using Sirenix.OdinInspector;
using System.Collections;
using UnityEngine;

/// <summary>
/// 이동기 종류.
/// </summary>
public class SkillMotion : Skill
{
    /// <summary>
    /// 딜레이 시간.
    /// </summary>
    [SerializeField]
    private float delayBeforeAttack = .5f;

    /// <summary>
    /// CC기 지속 시간.
    /// </summary>
    [SerializeField]
    private float ccDuration = 1f;

    /// <summary>
    /// 이동기의 종류.
    /// </summary>
    [SerializeField, Title("Motion Specific", null, TitleAlignments.Left, true, true)]
    private SkillMotionType type = default;

    /// <summary>
    /// 레이캐스팅 시 캐릭터를 판별하기 위한 레이어 마스크.
    /// </summary>
    protected int layerMaskForCharacterCollider = default;

    /// <summary>
    /// 킬로그에 표시될 어택 메서드의 종류.
    /// </summary>
    [SerializeField]
    private AttackMethod attackMethodToShow = default;

    /// <summary>
    /// 피해를 입혀서 실행할 weapon의 인덱스.
    /// </summary>
    [SerializeField]
    private int weaponIndexToUse = default;

    /// <summary>
    /// 피해를 입히면서 걸어줄 CC기의 종류.
    /// </summary>
    [SerializeField]
    private CCType ccToGive = default;

    protected override void Awake()
    {
        base.Awake();

        // 레이어 마스크 초기화.
        layerMaskForCharacterCollider = ~(1 << LayerMask.NameToLayer("Barrier")
                                   | 1 << LayerMask.NameToLayer("Loot")
                                   | 1 << LayerMask.NameToLayer("Hitbox")
                                   | 1 << LayerMask.NameToLayer("Ignore Raycast"));
    }

    public override (bool, Vector3, Vector3) TryUseSkill()
    {
        if (!ownerState.photonView.isMine)
        {
            return (false, Vector3.zero, Vector3.zero);
        }


        // true면 줌을 해제하고 쿨타임을 돌림. 조준 취소 시 줌을 해제하였을 때도 쿨타임을 돌림.
        bool isZoomOff = type == SkillMotionType.DOWNSIGHT &&
            ownerState.GetComponent<CharacterAim>().IsZooming;

        // 쿨타임이 돌지 않고 있고, 능동스킬일 때 발동.
        if (((coolPassed == -1 || !isActiveSkill) || isZoomOff) && !isApplied)
        {
            // 발동 순간에 지상에 있거나 공중에서 발동가능일 때 발동.
            if (ownerMovement.IsOnGround || !onlyEnableOnGround)
            {
                // 발동 비용을 지불하고, 실제로 스킬 발동에 성공했을 때
                var tup = UseSkill();

                // Example with onTime below zero: the first use, not zoomed, toggles zoom on and
                // resets coolPassed to -1, so no cooldown runs. The next use sees IsZooming true,
                // so isZoomOff lets it through whatever coolPassed is, UseSkill turns zoom off,
                // and StartCoolingForZoomout starts the cooldown. isZoomOff is read before
                // UseSkill flips the zoom, so it reflects the state before this use.
                if (onTime >= 0)
                {
                    StartCoroutine(CoolingCoroutine(onTime));
                }
                else if (isZoomOff)
                {
                    StartCoolingForZoomout();
                }
                else
                {
                    coolPassed = -1f;
                }

                return (tup.Item1, tup.Item2, tup.Item3);
            }
        }

        return (false, Vector3.zero, Vector3.zero);
    }

    /// <summary>
    /// 조준 스킬에서 조준 해제로 스킬을 중단할 때의 처리.
    /// </summary>
    public void StartCoolingForZoomout()
    {
        // Passing zero means CoolingCoroutine waits no run time before counting toward coolTime.
        StartCoroutine(CoolingCoroutine(0));
    }

    protected override (bool, Vector3, Vector3) UseSkill()
    {
        if (IsActiveSkill)
        {
            switch (type)
            {
                case SkillMotionType.DOWNSIGHT:
                    // Flips the aim component's zoom flag, so the same skill both enters and
                    // leaves zoom.
                    if (ownerState.photonView.isMine)
                        ownerState.GetComponent<CharacterAim>().IsZooming = !ownerState.GetComponent<CharacterAim>().IsZooming;
                    break;
                case SkillMotionType.SOAR:
                    // Forward scaled by 0.25 plus up, normalized and scaled to 20: with forward
                    // along z this is about (0, 19.4, 4.85), mostly upward.
                    if (ownerState.photonView.isMine)
                        ownerMovement.Jetpack(transform.position, (ownerMovement.transform.forward * .25f + Vector3.up).normalized * 20f);
                    break;
                case SkillMotionType.DASH:
                    if (ownerState.photonView.isMine)
                    {
                        // Forward plus a quarter of up, normalized to length 12.5: with forward
                        // along z about (0, 3.03, 12.13), mostly horizontal.
                        ownerMovement.Dash((ownerMovement.transform.forward + Vector3.up * .25f).normalized * 12.5f);
                        // A 0.5 shield and a weapon reload come with both the dash and the roll.
                        ownerHealth.TurnOnShield(.5f);
                        ownerInventory.ReloadWeapon(true);
                    }
                    break;
                case SkillMotionType.ROLL:
                    if (ownerState.photonView.isMine)
                    {
                        ownerMovement.Roll();
                        ownerHealth.TurnOnShield(.5f);
                        ownerInventory.ReloadWeapon(true);
                    }
                    break;
                case SkillMotionType.SWAP_WEAPON:
                    if (ownerState.photonView.isMine)
                    {
                        ownerHealth.TurnOnShield(.5f);

                        // Any index other than 0 switches to weapon 0, so from index 2 the swap
                        // goes to 0, not 1.
                        if (ownerInventory.CurrentWeaponIndex == 0)
                        {
                            ownerInventory.ChangeWeapon(1);
                        }
                        else
                        {
                            ownerInventory.ChangeWeapon(0);
                        }
                    }
                    break;
                case SkillMotionType.SWAP_WEAPON_ATTACK:
                    if (ownerState.photonView.isMine)
                    {
                        ownerHealth.TurnOnShield(.5f);

                        if (ownerInventory.CurrentWeaponIndex == 0)
                        {
                            ownerInventory.ChangeWeapon(1);
                        }
                        else
                        {
                            ownerInventory.ChangeWeapon(0);
                        }

                        StartCoroutine(AttackAfter(delayBeforeAttack));
                    }
                    break;
            }
        }

        // The base always reports success, so every type reaches TryUseSkill's cooldown logic as
        // successful.
        return base.UseSkill();
    }

    private IEnumerator AttackAfter(float after)
    {
        yield return new WaitForSeconds(after);

        // Uses a 3-unit radius and, with no reachability ray, also hits targets behind obstacles;
        // characters are not pulled.
        var colliders = Physics.OverlapSphere(this.transform.position, 3f, layerMaskForCharacterCollider);

        foreach (var v in colliders)
        {
            var health = v.GetComponent<CharacterHealth>();

            if (health != null)
            {
                var team = v.GetComponent<CharacterTeam>();

                // AllTeam이거나, 본인이 아닌 팀원은 타겟에서 제외.
                if ((ownerTeam.Team == CharacterTeamType.NONE) || ownerTeam.Team != team.Team)
                {
                    // An owner team of NONE lets every character be hit; otherwise only characters
                    // on another team are.
                    var newFrom = Vector3.Normalize(v.transform.position - ownerInventory.transform.position);


                    health.ReceiveAttack(ownerInventory.OwnerPlayer, ownerState.characterIndex, weaponIndexToUse, (int)power, 0, 0, newFrom, Vector3.zero, ccToGive, ccDuration, attackMethodToShow);
                }
            }
            else
            {
                var turret = v.GetComponent<TurretHealth>();

                if (turret != null)
                {
                    var team = turret.OwnerTeam;

                    // AllTeam이거나, 본인이 아닌 팀원은 타겟에서 제외.
                    if (ownerTeam.Team == CharacterTeamType.NONE || ownerTeam.Team != team.Team || ownerTeam == team)
                    {
                        turret.ReceiveAttack(ownerInventory.OwnerPlayer, ownerState.characterIndex, weaponIndexToUse, (int)power, 0, attackMethodToShow);
                    }
                }
            }
        }
    }
}
