/*
 * Applies a perk skill's effect to its owner's weapons, health, movement or active skills,
 * depending on the perk type. A passive perk applies its effect once, when it is used. An active
 * perk applies the effect, waits OnTime seconds of frame time in a coroutine, and then calls the
 * matching Off method with the same power. Each case in the apply switch has a mirror case in the
 * unapply switch, so whatever a perk adds is removed with the same argument. IsActiveSkill,
 * OnTime, power and the owner references are inherited from Skill.
 */
using System.Collections;
using Sirenix.OdinInspector;
using UnityEngine;

public class SkillPerk : Skill {
    [Title("Perk Specific", null, TitleAlignments.Left, true, true)]
    public SkillPerkType type;

    /// <summary>
    /// StartCoroutine runs the coroutine up to its first yield at once, so in both branches the
    /// effect is applied before base.UseSkill runs. The base result is returned unchanged.
    /// </summary>
    protected override (bool, Vector3, Vector3) UseSkill() {
        if (IsActiveSkill) {
            StartCoroutine(ApplyThenDisableEffectOfActiveSkillCoroutine(OnTime));
        }
        else {
            ApplySkillEffect();
        }

        return base.UseSkill();
    }

    /// <summary>
    /// Adds up Time.deltaTime once per frame, so the wait follows Time.timeScale. For example, a
    /// duration of 3 at 60 frames per second ends after about 180 frames. Yielding -1 only waits
    /// for the next frame.
    /// </summary>
    IEnumerator ApplyThenDisableEffectOfActiveSkillCoroutine(float duration) {
        ApplySkillEffect();

        var passed = 0f;

        while (passed < duration) {
            passed += Time.deltaTime;

            yield return -1;
        }

        UnApplySkillEffect();
    }

    protected override void ApplySkillEffect() {
        // The base effect runs first, then the type-specific one.
        base.ApplySkillEffect();

        switch (type) {
            case SkillPerkType.PERK_BERSERK:
                // Only weapons in the list at this moment get the boost. The Off pass walks the
                // list as it is when the effect is removed.
                foreach (var weapon in ownerInventory.weaponList)
                    weapon.OnPerkBerserk(power);
                break;
            case SkillPerkType.PERK_REFLECT:
                ownerHealth.OnPerkReflectDamage(power);
                break;
            case SkillPerkType.PERK_SCAN:
                ownerHealth.OnPerkScan(power);
                break;
            case SkillPerkType.PERK_INVINCIBLE:
                ownerHealth.OnPerkInvincible();
                break;
            case SkillPerkType.PERK_STEALTH:
                ownerMovement.TurnOnStealth();
                break;
            case SkillPerkType.PERK_EVADE:
                ownerHealth.OnPerkEvade(power);
                break;
            case SkillPerkType.PERK_COLLECTOR:
                ownerHealth.OnPerkCollector(power);
                break;
            case SkillPerkType.PERK_SHIELD_PARRYING:
                ownerHealth.OnPerkShieldParrying(power);
                break;
            case SkillPerkType.PERK_PRECISION_SCOPE:
                foreach (var weapon in ownerInventory.weaponList) weapon.OnPerkPenetration(power);

                break;
            case SkillPerkType.PERK_FIX_TURRET:
                // The cast truncates toward zero, so a power of 2.9 passes 2. The Off path uses
                // the same cast, so the pair stays equal.
                foreach (var weapon in ownerInventory.weaponList) weapon.OnPerkFixTurret((int) power);

                break;
            case SkillPerkType.PERK_FRENZY:
                foreach (var weapon in ownerInventory.weaponList) weapon.OnPerkFrenzy(power);

                break;
            case SkillPerkType.PERK_PLATE:
                ownerHealth.OnPerkPlate(power);
                break;
            case SkillPerkType.PERK_HEAL_ALLY:
                foreach (var weapon in ownerInventory.weaponList) weapon.OnPerkHealAlly((int) power);
                break;
            case SkillPerkType.PERK_KILLING_MACHINE:
                // This perk goes to the owner's active skills, not to the weapons.
                foreach (var skill in ownerInventory.activeSkillList) skill.OnPerkKillingMachine(power);
                break;
            // These types, and any value not listed, have no effect here.
            case SkillPerkType.PERK_COMPENSATOR:
            case SkillPerkType.PERK_NON_ATTACKABLE:
            case SkillPerkType.PERK_VAMPIRE:
            case SkillPerkType.PERK_AURA:
            case SkillPerkType.PERK_SELF_EXPLOSION_ON_DEATH:
            case SkillPerkType.PERK_GENESIS:
            case SkillPerkType.PERK_BLS:
            default:
                break;
        }
    }

    protected override void UnApplySkillEffect() {
        // Base cleanup runs first, then each case calls the Off counterpart of its apply case with
        // the same power or cast.
        base.UnApplySkillEffect();

        switch (type) {
            case SkillPerkType.PERK_BERSERK:
                foreach (var weapon in ownerInventory.weaponList)
                    weapon.OffPerkBerserk(power);

                break;
            case SkillPerkType.PERK_REFLECT:
                ownerHealth.OffPerkReflectDamage(power);
                break;
            case SkillPerkType.PERK_SCAN:
                ownerHealth.OffPerkScan(power);
                break;
            case SkillPerkType.PERK_INVINCIBLE:
                ownerHealth.OffPerkInvincible();
                break;
            case SkillPerkType.PERK_STEALTH:
                ownerMovement.TurnOffStealth();
                break;
            case SkillPerkType.PERK_EVADE:
                ownerHealth.OffPerkEvade(power);
                break;
            case SkillPerkType.PERK_COLLECTOR:
                ownerHealth.OffPerkCollector(power);
                break;
            case SkillPerkType.PERK_SHIELD_PARRYING:
                ownerHealth.OffPerkShieldParrying(power);
                break;
            case SkillPerkType.PERK_PRECISION_SCOPE:
                foreach (var weapon in ownerInventory.weaponList) weapon.OffPerkPenetration(power);

                break;
            case SkillPerkType.PERK_FIX_TURRET:
                foreach (var weapon in ownerInventory.weaponList) weapon.OffPerkFixTurret((int) power);

                break;
            case SkillPerkType.PERK_FRENZY:
                foreach (var weapon in ownerInventory.weaponList) weapon.OffPerkFrenzy(power);

                break;
            case SkillPerkType.PERK_PLATE:
                ownerHealth.OffPerkPlate(power);
                break;
            case SkillPerkType.PERK_HEAL_ALLY:
                foreach (var weapon in ownerInventory.weaponList) weapon.OffPerkHealAlly((int) power);
                break;
            case SkillPerkType.PERK_KILLING_MACHINE:
                foreach (var skill in ownerInventory.activeSkillList) skill.OffPerkKillingMachine(power);
                break;
            case SkillPerkType.PERK_COMPENSATOR:
            case SkillPerkType.PERK_NON_ATTACKABLE:
            case SkillPerkType.PERK_VAMPIRE:
            case SkillPerkType.PERK_AURA:
            case SkillPerkType.PERK_SELF_EXPLOSION_ON_DEATH:
            case SkillPerkType.PERK_GENESIS:
            case SkillPerkType.PERK_BLS:
            default:
                break;
        }
    }
}
