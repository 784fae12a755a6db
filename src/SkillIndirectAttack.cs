using Sirenix.OdinInspector;
using System.Collections;
using UnityEngine;

/// <summary>
/// 범위 내 캐릭터에게 간접적인 피해를 입히는 스킬 클래스.
/// </summary>
public class SkillIndirectAttack : Skill
{
    /// <summary>
    /// 프로젝타일을 분출하기까지 딜레이 시간.
    /// </summary>
    [SerializeField]
    private float delayBeforeAttack = .5f;

    /// <summary>
    /// 실제 입히는 데미지 량을 관리하는 weapon.
    /// </summary>
    [SerializeField, Title("Indirect Attack Specific", null, TitleAlignments.Left, true, true)]
    private Weapon carriedWeapon = default;


    private (bool, Vector3, Vector3) recentFireResult = (false, Vector3.zero, Vector3.zero);


    /// <summary>
    /// 실제 입히는 데미지 량을 관리하는 weapon.
    /// </summary>
    public Weapon CarriedWeapon => carriedWeapon;


    /// <summary>
    /// The weapon carries the damage, so power is copied onto it before every shot.
    /// </summary>
    protected override (bool, Vector3, Vector3) UseSkill()
    {
        if (IsActiveSkill)
        {
            carriedWeapon.Damage = (int)power;
            // The skill's result is the weapon's shot result, so a failed shot is passed on to the
            // caller.
            return carriedWeapon.TryShoot(false);

        }
        else return (false, Vector3.zero,Vector3.zero);
    }

    /// <summary>
    /// Projectiles are spawned here, on the effect path, after the delay, not in UseSkill.
    /// </summary>
    public override void ShowSkillAnimationEffect(Vector3 position, Vector3 direction)
    {
        base.ShowSkillAnimationEffect(position, direction);

        StartCoroutine(SkillAnimationEffectAfter(delayBeforeAttack, position, direction));
    }

    private IEnumerator SkillAnimationEffectAfter(float after, Vector3 position, Vector3 direction)
    {
        yield return new WaitForSeconds(after);

        CarriedWeapon.GenerateProjectile(position, direction);
    }
}
