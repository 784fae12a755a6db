/*
 * Grants the owner a stat buff chosen by type and later removes it with the matching debuff call.
 * UseSkill applies the buff. For an active skill a coroutine removes it after OnTime seconds,
 * while a passive skill keeps it until the base class calls UnApplySkillEffect through
 * RemoveEffectOfSkillIfApplied. Because base UseSkill always reports success, TryUseSkill then
 * starts CoolingCoroutine(onTime), and its wait of onTime seconds means the cooldown count begins
 * roughly when the buff ends. ApplySkillEffect and UnApplySkillEffect mirror each other case by
 * case and both read power at call time, so the amount removed equals the amount added only while
 * power stays unchanged.
 */
using Sirenix.OdinInspector;
using System.Collections;
using UnityEngine;

/// <summary>
/// 실행 시간동안 버프를 부여하는 스킬의 클래스.
/// </summary>
public class SkillBuff : Skill
{
    /// <summary>
    /// 버프 종류.
    /// </summary>
    [Title("Buff Specific", null, TitleAlignments.Left, true, true)]
    public SkillBuffType type;

    protected override (bool, Vector3, Vector3) UseSkill()
    {
        // 스킬 타이머 측정 방식.
        if (IsActiveSkill)
        {
            // OnTime is read once here, so a later SetLevel does not shorten or lengthen a buff
            // that is already running.
            StartCoroutine(ApplyThenUnApplyEffectOfActiveSkillCoroutine(OnTime));
        }
        else
        {
            ApplySkillEffect();
        }

        return base.UseSkill();
    }

    /// <summary>
    /// Counts frame time instead of using WaitForSeconds; with a duration of zero or less the loop
    /// is skipped and the buff is removed in the same frame it is applied.
    /// </summary>
    private IEnumerator ApplyThenUnApplyEffectOfActiveSkillCoroutine(float duration)
    {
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
        // Calling the base first sets isApplied, which makes TryUseSkill refuse another use until
        // the effect is removed.
        base.ApplySkillEffect();

        switch (type)
        {
            case SkillBuffType.BUFF_MOVE_SPEED:
                ownerMovement.BuffSpeed(power);
                break;
            case SkillBuffType.BUFF_ATTACK_SPEED:
                foreach (var v in ownerInventory.weaponList)
                {
                    v.BuffAttackSpeed(power);
                }
                break;
            case SkillBuffType.BUFF_ATTACK_DAMAGE:
                foreach (var v in ownerInventory.weaponList)
                {
                    // Integer stats take power truncated toward zero, so a power of 12.7 gives 12;
                    // the debuff truncates the same way, keeping the pair balanced.
                    v.BuffAttackDamage((int)power);
                }
                break;
            case SkillBuffType.BUFF_CRITICAL_CHANCE:
                foreach (var v in ownerInventory.weaponList)
                {
                    v.BuffCricitalChance(power);
                }
                break;
            case SkillBuffType.BUFF_HEAL_PER_SEC:
                ownerHealth.BuffHealPerSec((int)power);
                break;
            case SkillBuffType.BUFF_MAX_HP:
                ownerHealth.BuffMaxHP((int)power);
                break;
            case SkillBuffType.BUFF_MAX_ARMOR:
                ownerHealth.BuffMaxAdditionalHP((int)power);
                break;
            case SkillBuffType.BUFF_ATTACK_SIGHT_RANGE:
                foreach (var v in ownerInventory.weaponList)
                {
                    v.BuffSightRange(power);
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
            case SkillBuffType.BUFF_MOVE_SPEED:
                ownerMovement.DeBuffSpeed(power);
                break;
            case SkillBuffType.BUFF_ATTACK_SPEED:
                foreach (var v in ownerInventory.weaponList)
                {
                    v.DeBuffAttackSpeed(power);
                }
                break;
            case SkillBuffType.BUFF_ATTACK_DAMAGE:
                foreach (var v in ownerInventory.weaponList)
                {
                    v.DeBuffAttackDamage((int)power);
                }
                break;
            case SkillBuffType.BUFF_CRITICAL_CHANCE:
                foreach (var v in ownerInventory.weaponList)
                {
                    v.DeBuffCricitalChance(power);
                }
                break;
            case SkillBuffType.BUFF_HEAL_PER_SEC:
                ownerHealth.DeBuffHealPerSec((int)power);
                break;
            case SkillBuffType.BUFF_MAX_HP:
                ownerHealth.DeBuffMaxHP((int)power);
                break;
            case SkillBuffType.BUFF_MAX_ARMOR:
                ownerHealth.DeBuffMaxAdditionalHP((int)power);
                break;
            case SkillBuffType.BUFF_ATTACK_SIGHT_RANGE:
                foreach (var v in ownerInventory.weaponList)
                {
                    v.DeBuffSightRange(power);
                }
                break;
            default:
                break;
        }
    }
}
