using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class WeaponTests
    {
        private static int Life(CharacterHealth health)
        {
            return health.Hp + health.AdditionalHp;
        }

        /// <summary>Puts the first bot on the ground where the camera looks, at that distance, as the map brings an enemy in sight,
        /// and the other bots far off, out of the fight.</summary>
        private static void Place(CharacterState[] bots, float distance)
        {
            Vector3 at = Camera.main.transform.position + Camera.main.transform.forward * distance;
            bots[0].transform.position = new Vector3(at.x, 0f, at.z);
            for (int i = 1; i < bots.Length; i++)
                bots[i].transform.position = new Vector3(-90f + 3f * i, 0f, -90f);
        }

        /// <summary>Keeps the bots placed, frame by frame as the player's aim follows the first, until the hero's auto fire hurts it.
        /// Answers the life it lost; flew tells whether one of the hero's projectiles of that kind was out the frame before.</summary>
        private static int FireAt(Device device, float distance, Type projectile, out bool flew)
        {
            CharacterState[] bots = Device.Bots();
            CharacterInventory hero = Device.Hero().GetComponent<CharacterInventory>();
            CharacterHealth health = bots[0].GetComponent<CharacterHealth>();
            // Three seconds for the other bots to lose sight of the fight and the shots already out (a grenade lies 3 s) to land.
            for (int frame = 0; frame < 150; frame++)
            {
                Place(bots, distance);
                device.Run("wait 0.02");
            }
            int life = Life(health);
            flew = false;
            bool aimed = false;
            for (int frame = 0; frame < 250 && Life(health) == life; frame++)
            {
                Place(bots, distance);
                flew = projectile != null && UnityEngine.Object.FindObjectsOfType<Projectile>().Any(n => n.GetType() == projectile && n.FiringCharacter == hero);
                device.Run("wait 0.02");
                aimed |= AutoFireController.Instance.IsTargeting;
            }
            Assert.True(aimed);
            return life - Life(health);
        }

        private static void AssertHit<T>(Device device, float distance, Type projectile) where T : Weapon
        {
            Weapon weapon = Device.Hero().GetComponent<CharacterInventory>().CurrentWeapon;
            Assert.IsType<T>(weapon);
            bool flew;
            int dealt = FireAt(device, distance, projectile, out flew);
            // One hit, less if the bot's own perks (a knight's shield) soften it.
            Assert.InRange(dealt, 1, (int)(weapon.ResultDamage * 1.15f));
            Assert.Equal(projectile != null, flew);
        }

        [Fact]
        public void AutoFireHitsAnEnemyInSightWithTheSwordTheLauncherAndTheMissiles()
        {
            using (Device device = new Device())
            {
                device.EnterMatchAs(3, "Knight");
                // About 3 m before the knight, within the 4 m its auto fire swings at.
                AssertHit<WeaponMelee>(device, 5.5f, null);
            }
            using (Device device = new Device())
            {
                device.EnterMatchAs(4, "Jumper", coupon: "JUMPER");
                // 7.5 m before the jumper (the camera is 3 m behind it): where a jumper bot stops before its target.
                AssertHit<WeaponPhysics>(device, 10.5f, typeof(ProjectilePhysics));
            }
            using (Device device = new Device())
            {
                // The coa comes only with a paid package.
                device.EnterMatchAs(1, "Coa", purchased: "character_103_coa");
                AssertHit<WeaponMissile>(device, 8f, typeof(ProjectileMissile));
            }
        }
    }
}
