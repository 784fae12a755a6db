using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// 충전용 클래스. 순간적으로 HP를 채운다.
/// </summary>
public class SkillCharge : Skill
{
    /// <summary>
    /// 충전 타입.
    /// </summary>
    [Title("Motion Specific", null, TitleAlignments.Left, true, true)]
    [SerializeField]
    private SkillChargeType type = default;

    /// <summary>
    /// 스킬 사용 함수.
    /// 순간적으로 HP를 충전한다.
    /// </summary>
    /// <returns>뷰 출력 조정 결과.</returns>
    protected override (bool, Vector3, Vector3) UseSkill()
    {
        // A passive charge skill does nothing but still reports success.
        if (IsActiveSkill)
        {
            switch (type)
            {
                case SkillChargeType.HP:
                    // The fractional part of power is dropped.
                    ownerHealth.ChargeHP((int)power);
                    break;
                case SkillChargeType.ADDITIONAL_HP:
                    ownerHealth.ChargeAdditionalHP((int)power);
                    break;
            }
        }
        return base.UseSkill();
    }
}
