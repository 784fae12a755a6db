/*
 * Checks the hero's movement and jumping, falling off the map, auto fire against a bot in sight
 * and behind barriers, the magazine and reload, and how incoming damage splits between armour and
 * health and applies crowd control. EnterMatch seeds Random and keeps the bots far away while the
 * match starts. PlaceInSight and KeepInSight move a bot onto the ground in front of the camera,
 * frame by frame, so the auto fire can target it. Life adds health and armour, so the damage dealt
 * to either one is the drop in Life across a frame.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class FightTests
    {
        private static void EnterMatch(Device device)
        {
            // The same bots and the same rolls each run.
            Random.InitState(5);
            device.EnterLobby();
            // The bots' grenades reach far: they are kept off while the match starts.
            device.StartBattle("OnIOModeButtonClicked", 1);
            // WaitAway moves the bots back before each of the 7 seconds, so no bot reaches the
            // hero before a test begins.
            device.WaitAway(7);
        }

        /// <summary>Puts the bot on the ground where the camera looks, at that distance, as the map brings an enemy in sight.</summary>
        private static void PlaceInSight(CharacterState bot, float distance)
        {
            // The point lies the given distance along the camera's view. Its height is then set to
            // 0, so a camera at (0, 2, 0) looking along +z places the bot at (0, 0, 8) for a
            // distance of 8.
            Vector3 at = Camera.main.transform.position + Camera.main.transform.forward * distance;
            bot.transform.position = new Vector3(at.x, 0f, at.z);
        }

        /// <summary>Keeps the bot in sight, frame by frame, as the player's aim follows it.</summary>
        private static void KeepInSight(Device device, CharacterState bot, float seconds)
        {
            // The time advances in 0.02 s frames, so 0.02 runs a single frame and 1.2 runs about
            // 60, re-placing the bot before each one.
            for (float t = 0f; t < seconds; t += 0.02f)
            {
                PlaceInSight(bot, 8f);
                device.Run("wait 0.02");
            }
        }

        private static int Life(CharacterHealth health)
        {
            // Health and armour are summed, so a hit counts as dealt damage whether the armour or
            // the health absorbs it.
            return health.Hp + health.AdditionalHp;
        }

        [Fact]
        public void HeroMovesLooksJumpsAndDiesFallingOffTheMap()
        {
            using (Device device = new Device())
            {
                EnterMatch(device);
                CharacterState hero = Device.Hero();
                // Start and forward are saved before moving, so the dot product measures progress
                // along the original facing: over 3 units in one second of full stick.
                Vector3 start = hero.transform.position;
                Vector3 forward = hero.transform.forward;

                device.Run("axis Left.Vertical 1", "wait 1", "axis Left.Vertical 0", "wait 0.1");
                Assert.True(Vector3.Dot(hero.transform.position - start, forward) > 3f);

                float yaw = hero.transform.eulerAngles.y;
                device.Run("axis Lookpad.Horizontal 1", "wait 0.5", "axis Lookpad.Horizontal 0", "wait 0.1");
                // DeltaAngle handles the wrap at 360 degrees, so a turn from 355 to 5 counts as 10
                // degrees.
                Assert.True(Mathf.Abs(Mathf.DeltaAngle(yaw, hero.transform.eulerAngles.y)) > 5f);

                // After the jump tap, the hero must be above 1 within 0.3 s and back on the
                // ground, below 0.1, after 1.5 s more, still alive.
                device.Run("tap MoblieInputToCrossPlatformInput#1.OnButtonClick", "wait 0.3");
                Assert.True(hero.transform.position.y > 1f);
                device.Run("wait 1.5");
                Assert.True(hero.transform.position.y < 0.1f);
                Assert.Equal(CharacterStateType.ALIVE, hero.CurrentState);

                // Near the edge of the square ground (200 wide), facing out.
                Vector3 facing = hero.transform.forward;
                // The facing is scaled so that its larger horizontal part becomes 97. For example,
                // (0.6, 0, 0.8) times 97 / 0.8 gives (72.75, 0, 97), three units inside the edge
                // at 100; one second of walking carries the hero off the map.
                hero.transform.position = new Vector3(facing.x, 0f, facing.z) * (97f / Mathf.Max(Mathf.Abs(facing.x), Mathf.Abs(facing.z)));
                device.Run("wait 0.1", "axis Left.Vertical 1", "wait 1", "axis Left.Vertical 0", "wait 1");

                Assert.NotEqual(CharacterStateType.ALIVE, hero.CurrentState);
                Assert.Equal(AttackMethod.FALL, hero.GetComponent<CharacterHealth>().LastDeathReason);
                // A fall is announced as a kill by the hero itself, under its own name.
                Assert.Contains("~announceDefaultText: Killed by Tester", device.Screen());
            }
        }

        [Fact]
        public void AutoFireHitsAnEnemyInSightHeadDoubleAndNotBehindItsBarrier()
        {
            using (Device device = new Device())
            {
                EnterMatch(device);
                Weapon rifle = Device.Hero().GetComponent<CharacterInventory>().CurrentWeapon;
                Assert.IsType<WeaponRay>(rifle);
                CharacterState bot = Device.Bots()[0];
                CharacterHealth health = bot.GetComponent<CharacterHealth>();

                int dealt = 0;
                // The loop runs until the first frame in which Life drops, at most 50 frames.
                for (int frame = 0; frame < 50 && dealt <= 0; frame++)
                {
                    int life = Life(health);
                    KeepInSight(device, bot, 0.02f);
                    dealt = life - Life(health);
                }
                Assert.True(AutoFireController.Instance.IsTargeting);
                // A head hit deals double damage, or double plus 15% if it is critical, truncated.
                // With ResultDamage 25 that is 50 or (int)57.5 = 57.
                Assert.True(dealt == rifle.ResultDamage * 2 || dealt == (int)(rifle.ResultDamage * 2 * 1.15f), "dealt " + dealt);

                health.TurnOnBarrier();
                // These are the four amounts a hero hit can deal: plain, critical, head and
                // critical head. The barrier check rejects only these amounts, so a life drop of
                // any other size still passes.
                int[] heroHits = { rifle.ResultDamage, (int)(rifle.ResultDamage * 1.15f), rifle.ResultDamage * 2, (int)(rifle.ResultDamage * 2 * 1.15f) };
                for (int frame = 0; frame < 60; frame++)
                {
                    int life = Life(health);
                    KeepInSight(device, bot, 0.02f);
                    Assert.DoesNotContain(life - Life(health), heroHits);
                }
                // The barrier blocks the damage but not the targeting.
                Assert.True(AutoFireController.Instance.IsTargeting);

                // Another's barrier behind the bot does not shield it.
                health.TurnOffBarrier();
                CharacterState behind = Device.Bots()[1];
                behind.GetComponent<CharacterHealth>().TurnOnBarrier();
                dealt = 0;
                for (int frame = 0; frame < 50 && dealt <= 0; frame++)
                {
                    int life = Life(health);
                    // The second bot stands at 12, beyond the first at 8 on the same line of
                    // sight, so its barrier lies behind the target.
                    PlaceInSight(behind, 12f);
                    KeepInSight(device, bot, 0.02f);
                    dealt = life - Life(health);
                }
                Assert.Contains(dealt, heroHits);
            }
        }

        [Fact]
        public void MagazineEmptiesAsTheHeroFiresAndReloadRefillsIt()
        {
            using (Device device = new Device())
            {
                EnterMatch(device);
                Weapon rifle = Device.Hero().GetComponent<CharacterInventory>().CurrentWeapon;
                // A new match starts with a full magazine of 20.
                Assert.Contains("~ammoText: 20/20", device.Screen());

                KeepInSight(device, Device.Bots()[0], 1.2f);
                int left = rifle.LoadedAmmo;
                // About 1.2 s of auto fire spends 2 to 4 rounds.
                Assert.InRange(left, 16, 18);
                Assert.Contains("~ammoText: " + left + "/20", device.Screen());

                // The tap starts a reload. One second later the magazine is unchanged; it refills
                // only after 1.04 s more.
                device.Run("tap MoblieInputToCrossPlatformInput#2.OnButtonClick", "wait 1");
                Assert.Equal(left, rifle.LoadedAmmo);
                device.Run("wait 1.04");
                // Refilled; the auto fire may have spent one round since.
                Assert.InRange(rifle.LoadedAmmo, 19, 20);
            }
        }

        [Fact]
        public void DamageTakesArmourBeforeHealthCriticalsAndCrowdControl()
        {
            using (Device device = new Device())
            {
                device.EnterLobby();
                // Starting with 0 seconds and then WaitAway(8) keeps the bots away for the whole
                // start, so that only the hits below change the hero's health.
                device.StartBattle(seconds: 0);
                device.WaitAway(8);
                CharacterState hero = Device.Hero();
                CharacterHealth health = hero.GetComponent<CharacterHealth>();
                CharacterCC cc = hero.GetComponent<CharacterCC>();
                CharacterState bot = Device.Bots()[0];
                PhotonPlayer owner = bot.photonView.owner;
                int hp = health.Hp;
                int armour = health.AdditionalHp;
                Assert.True(armour > 0);

                // The bot's hits, as its weapon deals them: a plain hit goes to the armour, a critical one is 15% more.
                health.ReceiveAttack(owner, 1, 0, armour - 10, 0f, 0f, Vector3.forward, Vector3.zero);
                Assert.Equal(hp, health.Hp);
                Assert.Equal(10, health.AdditionalHp);
                // A critical 40 becomes (int)(40 * 1.15) = 46. The last 10 armour absorbs 10 of
                // it, and the remaining 36 comes off the health.
                health.ReceiveAttack(owner, 1, 0, 40, 1f, 0f, Vector3.forward, Vector3.zero);
                Assert.Equal(0, health.AdditionalHp);
                Assert.Equal(hp - ((int)(40 * 1.15f) - 10), health.Hp);
                device.Run("wait 0.02");
                // One frame lets the shield text show the empty armour.
                Assert.Contains("~shieldInfoText: 0/" + health.MaxAdditionalHP, device.Screen());

                // A 1 s faint is active and blocks movement after 0.1 s, and it is gone after 1.2
                // s more.
                health.ReceiveAttack(owner, 1, 0, 10, 0f, 0f, Vector3.forward, Vector3.zero, CCType.CC_FAINT, 1f);
                device.Run("wait 0.1");
                Assert.True(cc.IsCCEnabled(CCType.CC_FAINT));
                Assert.True(hero.GetComponent<CharacterMovement>().IsMovementBlocked);
                device.Run("wait 1.2");
                Assert.False(cc.IsCCEnabled(CCType.CC_FAINT));

                // Each damage-over-time effect takes no health on the hit itself, but it lowers
                // the health over the 1.2 s before it ends.
                foreach (CCType dot in new[] { CCType.CC_DOT_FIRE, CCType.CC_DOT_POISON, CCType.CC_DOT_BLEED })
                {
                    int before = health.Hp;
                    health.ReceiveAttack(owner, 1, 0, 30, 0f, 0f, Vector3.forward, Vector3.zero, dot, 1f);
                    Assert.True(cc.IsCCEnabled(dot));
                    Assert.Equal(before, health.Hp);
                    device.Run("wait 1.2");
                    Assert.False(cc.IsCCEnabled(dot));
                    Assert.True(health.Hp < before, dot + " did no damage");
                }
            }
        }
    }
}
