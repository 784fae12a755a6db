/*
 * Active skill that, after a short delay, switches an effect on for OnTime seconds and then off:
 * either the owner's barrier or a networked object placed on the ground beneath the skill.
 * UseSkill only starts the timing coroutine for active skills and still returns the base success,
 * so a passive instance does nothing yet counts as used. Placed objects are spawned through
 * PhotonNetwork.Instantiate by the prefab names in the static strings, with the owner's character
 * index and power as instantiation data; UnApplySkillEffect does not remove them.
 */
using Sirenix.OdinInspector;
using System.Collections;
using UnityEngine;

/// <summary>
/// 능동스킬 OnOff 클래스.
/// </summary>
public class SkillOnOff : Skill
{
    /// <summary>
    /// 스킬 효과를 적용하기까지의 대기 시간.
    /// </summary>
    [SerializeField]
    private float delayBeforeOn = .15f;

    /// <summary>
    /// OnOff형 스킬의 종류.
    /// </summary>
    [SerializeField, Title("On Off Specific", null, TitleAlignments.Left, true, true)]
    private SkillOnOffType type = default;

    /// <summary>
    /// 유효 설치 지점 판별 mask.
    /// </summary>
    private int layerMask;

    private static string turretText = "Turret";
    private static string trapText = "Trap";
    private static string poisonZoneText = "PoisonZone";
    private static string catBoxText = "CatBox";

    protected override void Awake()
    {
        base.Awake();

        // Placement only accepts ground on the Default and Ground layers.
        layerMask = 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("Ground");
    }

    protected override (bool, Vector3, Vector3) UseSkill()
    {
        if (IsActiveSkill)
        {
            StartCoroutine(ApplyThenUnApplyEffectOfActiveSkillCoroutine(OnTime));
        }

        return base.UseSkill();
    }

    private IEnumerator ApplyThenUnApplyEffectOfActiveSkillCoroutine(float duration)
    {
        // The effect ends delayBeforeOn plus OnTime seconds after use, while the base cooldown
        // starts counting after onTime, so with the default 0.15 delay the count begins about 0.15
        // seconds before the effect ends.
        yield return new WaitForSeconds(delayBeforeOn);

        ApplySkillEffect();

        float passed = 0f;
        while (passed < duration)
        {
            passed += Time.deltaTime;
            yield return null;
        }

        UnApplySkillEffect();
    }

    protected override void ApplySkillEffect()
    {
        base.ApplySkillEffect();

        switch (type)
        {
            case SkillOnOffType.BARRIER:
                ownerHealth.TurnOnBarrier();
                break;
            case SkillOnOffType.TURRET:
            case SkillOnOffType.TRAP:
            case SkillOnOffType.POISON_ZONE:
            case SkillOnOffType.CAT_BOX:
                RaycastHit hitInfo;

                // The ray starts 0.1 above the skill and travels 3.1 down, so it finds ground up
                // to 3 units below; with no hit nothing is placed, though isApplied is still set.
                Physics.Raycast(transform.position + Vector3.up * .1f, Vector3.down, out hitInfo, 3.1f, layerMask);

                if (hitInfo.transform != null)
                {
                    switch (type)
                    {
                        case SkillOnOffType.TURRET:
                            var turret = PhotonNetwork.Instantiate(turretText, hitInfo.point, transform.rotation, 0, new object[] { ownerState.characterIndex, (int)power });
                            var turretScript = turret.GetComponent<TurretHealth>();

                            // Turret damage is 20% of the owner's attackDamage, truncated: 57
                            // gives 11.
                            turret.GetComponent<Weapon>().Damage = (int)(ownerState.GetComponent<CharacterStat>().attackDamage * .2f);

                            turretScript.CheckCount(ownerState.characterIndex, 1);

                            if (ownerState.characterIndex == 0)
                            {
                                // Only for character index 0, calls TrappedFor for 0.1 seconds
                                // with a point 1.5 units above the owner.
                                ownerMovement.TrappedFor(.1f, true, ownerInventory.transform.position + Vector3.up * 1.5f, true);
                            }
                            break;
                        case SkillOnOffType.TRAP:
                            // The trap receives power as a float, while the other placed objects
                            // receive it truncated to an int.
                            var trap = PhotonNetwork.Instantiate(trapText, hitInfo.point, transform.rotation, 0, new object[] { ownerState.characterIndex, power }).GetComponent<Trap>();

                            trap.CheckCount(ownerState.characterIndex, 3);
                            break;
                        case SkillOnOffType.POISON_ZONE:
                            var zone = PhotonNetwork.Instantiate(poisonZoneText, hitInfo.point, transform.rotation, 0, new object[] { ownerState.characterIndex, (int)power }).GetComponent<PoisonZone>();

                            zone.CheckCount(ownerState.characterIndex, 1);
                            break;
                        case SkillOnOffType.CAT_BOX:
                            var catBox = PhotonNetwork.Instantiate(catBoxText, hitInfo.point, transform.rotation, 0, new object[] { ownerState.characterIndex, (int)power }).GetComponent<CatBox>();

                            catBox.CheckCount(ownerState.characterIndex, 3);

                            if (ownerState.characterIndex == 0)
                            {
                                // Same call as for the turret, with a point half a unit behind the
                                // owner.
                                ownerMovement.TrappedFor(.1f, true, ownerInventory.transform.position + ownerInventory.transform.forward * -.5f, true);
                            }
                            break;
                    }
                }
                break;
            default:
                break;
        }
    }

    protected override void UnApplySkillEffect()
    {
        base.UnApplySkillEffect();

        switch (type)
        {
            case SkillOnOffType.BARRIER:
                ownerHealth.TurnOffBarrier();
                break;
            // DRONE has no case in ApplySkillEffect, so turning it on and off only changes
            // isApplied.
            case SkillOnOffType.DRONE:
            case SkillOnOffType.TURRET:
            case SkillOnOffType.TRAP:
            case SkillOnOffType.POISON_ZONE:
            case SkillOnOffType.CAT_BOX:
            default:
                break;
        }
    }
}
