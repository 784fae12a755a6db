/*
 * Enters a match and checks pickups and the star-up choice. The hero is moved onto beads and drops
 * to collect them, and large beads are spawned on demand through the bead zone. Effects are read
 * from health, score, the match's stat model and the screen.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SkillTests
    {
        private static void Touch(Component hero, Component what, Device device)
        {
            // Teleporting onto the object and waiting 0.1 s lets the pickup happen.
            hero.transform.position = what.transform.position;
            device.Run("wait 0.1");
        }

        /// <summary>Spawns a large bead next to the hero as the zone's timer does.</summary>
        private static Bead LargeBead(CharacterState hero, string prefab)
        {
            Transform point = new GameObject("Large Bead Point").transform;
            // The point is 5 m along x from the hero. The bead is then found by exact position, so
            // it must sit on the point itself.
            point.position = hero.transform.position + new Vector3(5f, 0f, 0f);
            BeadZone.Insatance.AddLargeBeadAroundPosition(BeadZone.Insatance.transform.position, point, Resources.Load<Transform>(prefab), 0);
            return Object.FindObjectsOfType<Bead>().First(n => n.transform.position == point.position);
        }

        [Fact]
        public void BeadsHealArmourAndGiveExpGoldAndFiguresAndTheDeadDropItems()
        {
            using (Device device = new Device())
            {
                CharacterState hero = device.EnterMatch();
                CharacterHealth health = hero.GetComponent<CharacterHealth>();
                CharacterState bot = Device.Bots()[0];
                // 150 damage gives the hp bead something to heal.
                health.ReceiveAttack(bot.photonView.owner, bot.characterIndex, 0, 150, 0f, 0f, Vector3.zero, Vector3.zero);
                device.Run("wait 0.1");
                int hp = health.Hp;
                Touch(hero, Object.FindObjectsOfType<Bead>().First(n => n.BeadType == BeadType.HP), device);
                Assert.True(health.Hp > hp);
                int armor = health.AdditionalHp;
                Touch(hero, Object.FindObjectsOfType<Bead>().First(n => n.BeadType == BeadType.ARMOR), device);
                // The armour bead adds 10, shown against a maximum of 100.
                Assert.Contains("~shieldInfoText: " + (armor + 10) + "/100", device.Screen());
                Touch(hero, Object.FindObjectsOfType<Bead>().First(n => n.BeadType == BeadType.EXP), device);
                Assert.True(hero.GetComponent<CharacterScore>().Exp >= 1f);

                StatModel stat = IngameController.Instance.CurrentStatModel;
                Bead gold = LargeBead(hero, "Bead Large Gold");
                Assert.True(gold.IsLargeBead);
                Touch(hero, gold, device);
                Assert.False(gold.gameObject.activeSelf);
                // The large gold bead adds 30 gold to the match stats, and the large figure bead
                // adds one piece.
                Assert.Equal(30, stat.GoldAcquireFromBead);
                Touch(hero, LargeBead(hero, "Bead Large Debris"), device);
                Assert.Equal(1, stat.CollectedDebrisList.Single().Count);

                // Every other character takes 5000 damage from the hero, and afterwards the test
                // expects a drop. Picking it up must raise the gold or pieces collected.
                foreach (CharacterHealth other in Object.FindObjectsOfType<CharacterHealth>().Where(n => n != health))
                    other.ReceiveAttack(hero.photonView.owner, 0, 0, 5000, 0f, 0f, Vector3.zero, Vector3.zero);
                device.Run("wait 0.2");
                DropItem drop = Object.FindObjectsOfType<DropItem>().First();
                int loot = stat.GoldAcquireFromBead + stat.CollectedDebrisList.Sum(n => n.Count);
                Touch(hero, drop, device);
                Assert.False(drop.gameObject.activeSelf);
                Assert.True(stat.GoldAcquireFromBead + stat.CollectedDebrisList.Sum(n => n.Count) > loot);
            }
        }

        [Fact]
        public void AStarOffersThreeSkillsAndTheChosenOneIsShown()
        {
            using (Device device = new Device())
            {
                CharacterState hero = device.EnterMatch();
                // Only the skills of the hero's two buttons are offered among the active ones.
                Assert.Equal(new[] { "active_grenade_001_soldier", "active_turret_001_soldier" },
                    hero.GetComponent<CharacterInventory>().skillsCanBeAddedWhenStarUp.Where(n => n.IsActiveSkill).Select(n => n.SkillId));
                Touch(hero, LargeBead(hero, "Bead Large Exp"), device);
                Assert.Contains("~starCountText: 1", device.Screen());
                // Each offered skill has two lines starting "Text ", so half of them counts three
                // offers. No untranslated name key may show.
                Assert.Equal(3, device.Screen().Count(n => n.StartsWith("Text ")) / 2);
                Assert.DoesNotContain(device.Screen(), n => n.Contains("Skill.Name."));
                device.Run("tap UIViewSkillSelection.OnButtonClick 0", "wait 0.1");
                Assert.Contains(device.Screen(), n => n.StartsWith("Description Text: Lv."));
                // Once a skill is chosen, the choice lines go away and the skill's level
                // description shows.
                Assert.DoesNotContain(device.Screen(), n => n.StartsWith("Text "));
            }
        }

        [Fact]
        public void TheSoldiersGrenadeButtonUsesItsSkill()
        {
            using (Device device = new Device())
            {
                CharacterState hero = device.EnterMatch();
                CharacterInventory inventory = hero.GetComponent<CharacterInventory>();
                device.Run("tap MoblieInputToCrossPlatformInput#3.OnButtonClick", "wait 0.5");
                Assert.NotEqual(-1f, inventory.activeSkillList[0].CoolPassed);
            }
        }
    }
}
