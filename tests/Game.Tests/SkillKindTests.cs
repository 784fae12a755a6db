/*
 * Enters a match as a given hero and uses each of its active skills. Each test checks the skill's
 * effect on movement, health, damage, camera or weapon, and that its cooldown started, which shows
 * as CoolPassed no longer being -1. Bots are first moved far off so they neither hurt the hero nor
 * get in the way; only the missile test brings one in front of the hero. Skills 0 and 1 go through
 * the on-screen buttons, and higher skills are called on the hero directly.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SkillKindTests
    {
        /// <summary>Puts the bots far off, out of the fight, as the map would keep them; answers the hero.</summary>
        private static CharacterInventory KeepBotsOff(Device device)
        {
            // The wait lets the moved bots settle before the hero is read.
            PlaceBots(0);
            device.Run("wait 1");
            return Device.Hero().GetComponent<CharacterInventory>();
        }

        /// <summary>Puts the bots far off, but the first `near` of them before the hero at 5 m.</summary>
        private static void PlaceBots(int near)
        {
            Transform hero = Device.Hero().transform;
            CharacterState[] bots = Device.Bots();
            // Bots below near stand on the ground 5 m along the hero's facing. The rest line up at
            // z -90, 3 m apart, so bot 2 stands at x -84.
            for (int i = 0; i < bots.Length; i++)
                bots[i].transform.position = i < near ? new Vector3(hero.position.x, 0f, hero.position.z) + hero.forward * 5f : new Vector3(-90f + 3f * i, 0f, -90f);
        }

        private static void Use(Device device, CharacterInventory hero, int skill, float wait)
        {
            // Skills 0 and 1 map to buttons #3 and #4. Higher skills have no button here, so
            // UseActiveSkill is called instead.
            if (skill < 2)
                device.Run("tap MoblieInputToCrossPlatformInput#" + (skill + 3) + ".OnButtonClick");
            else
                hero.UseActiveSkill(skill);
            device.Run("wait " + wait);
        }

        [Fact]
        public void TheKnightDashesChargesHpBuffsItsDamageAndRaisesItsBarrier()
        {
            using (Device device = new Device())
            {
                device.EnterMatchAs(3, "Knight");
                CharacterInventory hero = KeepBotsOff(device);
                CharacterHealth health = hero.GetComponent<CharacterHealth>();
                Assert.Equal(new[] { typeof(SkillMotion), typeof(SkillOnOff), typeof(SkillCharge), typeof(SkillBuff) }, hero.activeSkillList.Select(n => n.GetType()));
                // The sword uses no ammo.
                Assert.Contains("~ammoText: ∞", device.Screen());

                Vector3 from = hero.transform.position;
                Use(device, hero, 0, 0.3f);
                Vector3 moved = hero.transform.position - from;
                // The dash must carry the hero more than 2 m along its facing within 0.3 s.
                Assert.True(Vector3.Dot(moved, hero.transform.forward) > 2f, "dash moved " + moved);
                Assert.NotEqual(-1f, hero.activeSkillList[0].CoolPassed);
                device.Run("wait 0.5");

                Use(device, hero, 1, 0.3f);
                Assert.True(health.Barrier.gameObject.activeSelf);
                device.Run("wait 3");

                CharacterState bot = Device.Bots()[0];
                // 300 damage from a bot lowers hp, leaving room for the charge to raise it.
                health.ReceiveAttack(bot.photonView.owner, bot.characterIndex, 0, 300, 0f, 0f, Vector3.zero, Vector3.zero);
                device.Run("wait 0.1");
                int hp = health.Hp;
                Use(device, hero, 2, 0.6f);
                Assert.True(health.Hp > hp, "hp " + hp + " -> " + health.Hp);

                Weapon sword = hero.CurrentWeapon;
                int damage = sword.ResultDamage;
                Use(device, hero, 3, 1f);
                // The buff's power is a percentage of the damage.
                int buffed = damage * (100 + (int)hero.activeSkillList[3].Power) / 100;
                Assert.InRange(sword.ResultDamage, buffed - 1, buffed);
                Assert.True(buffed > damage);
                device.Run("wait 2.5");
                // After 2.5 s more the buff has ended and the damage is back to its base.
                Assert.Equal(damage, sword.ResultDamage);
                Assert.NotEqual(-1f, hero.activeSkillList[3].CoolPassed);
            }
        }

        [Fact]
        public void TheJumperSoarsAndAimsDownTheSight()
        {
            using (Device device = new Device())
            {
                device.EnterMatchAs(4, "Jumper", coupon: "JUMPER");
                CharacterInventory hero = KeepBotsOff(device);
                CharacterAim aim = hero.GetComponent<CharacterAim>();
                Assert.Equal(new[] { SkillMotionType.SOAR, SkillMotionType.DOWNSIGHT }, hero.activeSkillList.Select(n => Type(n)));

                // The down-sight skill toggles: the first use zooms into the down-sight camera,
                // and the second returns to the third-person camera.
                Use(device, hero, 1, 0.1f);
                Assert.True(aim.IsZooming);
                Assert.Equal(CameraModeType.FPS_DOWN_SIGHT, CameraModeSelector.Instance.CurrentCameraMode);
                Use(device, hero, 1, 0.1f);
                Assert.False(aim.IsZooming);
                Assert.Equal(CameraModeType.TPS, CameraModeSelector.Instance.CurrentCameraMode);
                float ground = hero.transform.position.y;
                Use(device, hero, 0, 0.5f);
                // Soaring must lift the hero more than 5 m within half a second.
                Assert.True(hero.transform.position.y > ground + 5f, "soared to " + hero.transform.position.y);
                Assert.NotEqual(-1f, hero.activeSkillList[0].CoolPassed);
            }
        }

        [Fact]
        public void TheCoaFiresItsMissileSkillAtABotInSightAndSwapsWeapons()
        {
            using (Device device = new Device())
            {
                device.EnterMatchAs(1, "Coa", purchased: "character_103_coa");
                CharacterInventory hero = KeepBotsOff(device);
                Assert.IsType<SkillDirectAttack>(hero.activeSkillList[0]);
                Assert.Equal(SkillMotionType.SWAP_WEAPON, Type(hero.activeSkillList[1]));

                // One bot stands 5 m ahead in sight. It is placed again after the use, since it
                // may have moved during the 0.02 s.
                PlaceBots(1);
                CharacterHealth bot = Device.Bots()[0].GetComponent<CharacterHealth>();
                Use(device, hero, 0, 0.02f);
                PlaceBots(1);
                // The skill's blow lands half a second after use, of its power; the hero's own auto fire may hit the bot besides.
                device.Run("wait 0.4");
                // Life is sampled 0.4 s and 0.6 s after use, around the blow, so the loss in
                // between must equal the skill's power.
                int life = bot.Hp + bot.AdditionalHp;
                device.Run("wait 0.2");
                Assert.Equal((int)hero.activeSkillList[0].Power, life - bot.Hp - bot.AdditionalHp);
                Assert.NotEqual(-1f, hero.activeSkillList[0].CoolPassed);
                PlaceBots(0);

                Assert.IsType<WeaponMissile>(hero.CurrentWeapon);
                // The swap is given 0.6 s before the new weapon is checked as current.
                Use(device, hero, 1, 0.6f);
                Assert.IsType<WeaponRay>(hero.CurrentWeapon);
                // Used again while it cools, the swap is refused; once cooled, it swaps back.
                Use(device, hero, 1, 0.1f);
                Assert.IsType<WeaponRay>(hero.CurrentWeapon);
                device.Run("wait 1.5");
                Use(device, hero, 1, 0.1f);
                Assert.IsType<WeaponMissile>(hero.CurrentWeapon);
            }
        }

        private static SkillMotionType Type(Skill motion)
        {
            // Reads SkillMotion's non-public field type by reflection; GetValue throws if the
            // skill is not a SkillMotion.
            return (SkillMotionType)typeof(SkillMotion).GetField("type", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(motion);
        }
    }
}
