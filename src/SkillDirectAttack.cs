/*
 * After a short delay, damages every opposing character or turret within 14 units of the skill
 * that a ray can reach, and can pull hit characters toward the owner. Awake builds two layer
 * masks: one for finding colliders in range and one for the line-of-sight ray. UseSkill only
 * schedules the SkillAfter coroutine and returns the base success at once, so the cooldown in
 * TryUseSkill starts before any damage is dealt.
 */
using Sirenix.OdinInspector;
using System.Collections;
using UnityEngine;

/// <summary>
/// 범위 내 캐릭터에게 직접적인 피해를 입히는 스킬 클래스.
/// </summary>
public class SkillDirectAttack : Skill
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
    /// 레이캐스팅 시 캐릭터를 판별하기 위한 레이어 마스크.
    /// </summary>
    [Title("Direct Attack Specific", null, TitleAlignments.Left, true, true)]
    protected int layerMaskForCharacterCollider = default;

    /// <summary>
    /// 다른 장애물과 레이캐스팅 시 충돌하지 않도록 돕는 레이어 마스크.
    /// </summary>
    protected int layerMaskForReachabilityCheck = default;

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

    /// <summary>
    /// true면 끌어 당김, false면 밀어냄.
    /// </summary>
    [SerializeField]
    private bool isPullAttack = false;

    protected override void Awake()
    {
        // Runs Init through the base Awake before the masks are set.
        base.Awake();

        // 레이어 마스크 초기화.
        layerMaskForCharacterCollider = ~(1 << LayerMask.NameToLayer("Barrier")
                                   | 1 << LayerMask.NameToLayer("Loot")
                                   | 1 << LayerMask.NameToLayer("Hitbox")
                                   | 1 << LayerMask.NameToLayer("Ignore Raycast"));

        // Unlike the character mask, this one keeps the Barrier layer, so a barrier between the
        // skill and a target stops the ray and spares the target.
        layerMaskForReachabilityCheck = ~(1 << LayerMask.NameToLayer("Loot")
                                   | 1 << LayerMask.NameToLayer("Hitbox")
                                   | 1 << LayerMask.NameToLayer("Ignore Raycast"));
    }

    protected override (bool, Vector3, Vector3) UseSkill()
    {
        if (IsActiveSkill)
        {
            StartCoroutine(SkillAfter(delayBeforeAttack));
        }

        return base.UseSkill();
    }

    private IEnumerator SkillAfter(float after)
    {
        yield return new WaitForSeconds(after);

        // Damage is centred on the skill's position when the delay ends, not where it stood at the
        // moment of use.
        var colliders = Physics.OverlapSphere(this.transform.position, 14f, layerMaskForCharacterCollider);

        foreach (var v in colliders)
        {
            // Aims the ray one unit above the target's transform position.
            if (CheckReachable(this.transform.position, Vector3.zero, v.transform, Vector3.up * 1f))
            {
                var health = v.GetComponent<CharacterHealth>();

                if (health != null)
                {
                    var team = v.GetComponent<CharacterTeam>();

                    // AllTeam이거나, 본인이 아닌 팀원은 타겟에서 제외.
                    if ((ownerTeam.Team == CharacterTeamType.NONE) || ownerTeam.Team != team.Team)
                    {
                        var newFrom = Vector3.Normalize(v.transform.position - ownerInventory.transform.position);

                        // Power is truncated to an int, the hit direction points from the owner to
                        // the target, and the chosen crowd-control type and duration go with the
                        // damage.
                        health.ReceiveAttack(ownerInventory.OwnerPlayer, ownerState.characterIndex, weaponIndexToUse, (int)power, 0, 0, newFrom, Vector3.zero, ccToGive, ccDuration, attackMethodToShow);
                        // Only characters are pulled; turrets take damage alone.
                        if (isPullAttack)
                        {
                            health.GetComponent<CharacterMovement>().ReceiveMovementCommand(ownerState.transform.position, RemoteMovementCommandType.TRAP);
                        }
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

    /// <summary>
    /// Returns true only when the first collider the ray meets belongs exactly to toTransform;
    /// hitting nothing, an obstacle or any other transform first gives false.
    /// </summary>
    public bool CheckReachable(Vector3 fromPosition, Vector3 fromOffset, Transform toTransform, Vector3 toOffset)
    {
        RaycastHit hitInfo;

        var vectorTo = (toTransform.position + toOffset - (fromPosition + fromOffset)).normalized;

        // The ray starts 0.01 units along its direction from the offset origin and reaches at most
        // 100 units, so a target farther than that counts as unreachable.
        Physics.Raycast(fromPosition + fromOffset + vectorTo * 0.01f, vectorTo, out hitInfo, 100f, layerMaskForReachabilityCheck);

        if (hitInfo.transform == toTransform) return true;
        else return false;
    }
}
