/*
 * Plays matches through the device and checks objects on the map: a turret, a trap, a cat box, a
 * poison zone and a springboard. Each test enters a match, places or finds objects, and moves
 * characters by setting their transform positions directly. It then waits a set time and reads
 * health, movement and crowd-control state. Objects are looked up by type with Single, so each
 * lookup also asserts that exactly one exists.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlacedObjectTests
    {
        private static CharacterHealth Health(Component c)
        {
            return c.GetComponent<CharacterHealth>();
        }

        /// <summary>Health and armour together: a hit takes the armour first.</summary>
        private static int Life(Component c)
        {
            // Comparing this sum before and after a wait catches any hit, even one the armour
            // absorbs fully.
            return Health(c).Hp + Health(c).AdditionalHp;
        }

        [Fact]
        public void TheTurretShootsTheNearestEnemyAndDiesWithItsOwner()
        {
            using (Device device = new Device())
            {
                CharacterState hero = device.EnterMatch();
                // The #4 button of that handler is expected to place the turret; half a second
                // lets it appear before Single requires exactly one TurretHealth.
                device.Run("tap MoblieInputToCrossPlatformInput#4.OnButtonClick", "wait 0.5");
                TurretHealth turret = Object.FindObjectsOfType<TurretHealth>().Single();
                // Four characters: the hero and the three bots indexed below as bots[0] to
                // bots[2].
                Assert.Equal(4, CharacterState.CharacterStateList.Count);
                // The hero walks off; the turret keeps firing without it.
                device.Run("axis Left.Vertical -1", "wait 1.5", "axis Left.Vertical 0");
                // Holding the vertical axis at -1 for 1.5 s must carry the hero over 3 m from the
                // turret, so the turret is shown firing with its owner away.
                Assert.True(Vector3.Distance(hero.transform.position, turret.transform.position) > 3f);

                // One bot comes within the turret's sight, the others stay far off as the map spreads them.
                CharacterState[] bots = Device.Bots();
                // bots[0] goes 4 m from the turret; the other two go to fixed points 20 m out on
                // both axes, so bots[0] is the nearest enemy.
                bots[0].transform.position = turret.transform.position + new Vector3(4f, 0f, 0f);
                bots[1].transform.position = new Vector3(-20f, 0f, -20f);
                bots[2].transform.position = new Vector3(-20f, 0f, 20f);
                int life = Life(bots[0]);
                device.Run("wait 2");
                Assert.True(Life(bots[0]) < life);

                // bots[0] is named as the attacker through its photon owner and character index;
                // 5000 points is far above the 300 HP shown at match start, so the hero dies.
                Health(hero).ReceiveAttack(bots[0].photonView.owner, bots[0].characterIndex, 0, 5000, 0f, 0f, Vector3.zero, Vector3.zero);
                device.Run("wait 0.2");
                // Within 0.2 s of the owner's death no TurretHealth may remain.
                Assert.Empty(Object.FindObjectsOfType<TurretHealth>());
            }
        }

        [Fact]
        public void TheTrapHoldsTheCatBoxSlowsAndThePoisonZoneHurtsEnemiesAndHealsItsOwner()
        {
            using (Device device = new Device())
            {
                CharacterState hero = device.EnterMatch();
                CharacterInventory inventory = hero.GetComponent<CharacterInventory>();
                Vector3 start = hero.transform.position;
                // The hero is moved 8 m between uses so the three objects land apart; half a
                // second after each use lets it spawn.
                inventory.UseActiveSkill(2);
                device.Run("wait 0.5");
                hero.transform.position = start + new Vector3(-8f, 0f, 0f);
                device.Run("wait 0.2");
                inventory.UseActiveSkill(4);
                device.Run("wait 0.5");
                hero.transform.position = start + new Vector3(0f, 0f, -8f);
                device.Run("wait 0.2");
                inventory.UseActiveSkill(3);
                device.Run("wait 0.5");
                Trap trap = Object.FindObjectsOfType<Trap>().Single();
                CatBox box = Object.FindObjectsOfType<CatBox>().Single();
                PoisonZone zone = Object.FindObjectsOfType<PoisonZone>().Single();

                // Bots step onto the trap's and the box's edges, as they would walking in.
                CharacterState[] bots = Device.Bots();
                // 0.8 m off each object's centre; bots[2] stays where the map put it and is used
                // below only as the attacker.
                bots[0].transform.position = trap.transform.position + new Vector3(0.8f, 0f, 0f);
                bots[1].transform.position = box.transform.position + new Vector3(0.8f, 0f, 0f);
                device.Run("wait 0.5");
                // The trapped bot's position is taken now, so the next 1.5 s can show it moves
                // less than 0.5 m.
                Vector3 held = bots[0].transform.position;
                Assert.True(bots[0].GetComponent<CharacterMovement>().IsTrapped);
                CharacterAI slowed = bots[1].GetComponent<CharacterAI>();
                // The slowed bot's navigation speed must equal its movement multiplier divided by
                // 5, to 3 decimals: a multiplier of 0.5 gives 0.1.
                Assert.Equal(bots[1].GetComponent<CharacterMovement>().ResultMoveSpeedMultiplier / 5f, slowed.SpeedOfNav, 3);
                device.Run("wait 1.5");
                Assert.True(Vector3.Distance(held, bots[0].transform.position) < 0.5f);

                // The bots keep off while the owner stands in the zone, then one walks in.
                Device.KeepBotsAway();
                // The 150-point hit leaves the hero room to heal. The hero has not moved since its
                // last placement, and its Hp, read 0.1 s after the hit, must rise within half a
                // second.
                Health(hero).ReceiveAttack(bots[2].photonView.owner, bots[2].characterIndex, 0, 150, 0f, 0f, Vector3.zero, Vector3.zero);
                device.Run("wait 0.1");
                int heroHp = Health(hero).Hp;
                device.Run("wait 0.5");
                Assert.True(Health(hero).Hp > heroHp);
                // 2.5 m from the zone's centre; one second there must lower the bot's life.
                bots[0].transform.position = zone.transform.position + new Vector3(2.5f, 0f, 0f);
                int botLife = Life(bots[0]);
                device.Run("wait 1");
                Assert.True(Life(bots[0]) < botLife);
            }
        }

        [Fact]
        public void AHurtSoldierBotPlacesItsPoisonZoneAndCatBoxAndTheHeroWalkingInGetsTheirCrowdControl()
        {
            using (Device device = new Device())
            {
                // With this seed the first bot is a soldier.
                Random.InitState(1);
                device.EnterLobby();
                device.StartBattle("OnIOModeButtonClicked", 1);
                CharacterState hero = CharacterState.CharacterStateList.Single(n => n.characterIndex == 0);
                CharacterState soldier = Device.Bots()[0];
                Assert.Equal("character_001_soldier", soldier.CharacterId);
                // The soldier stays 20 m off the hero, out of its rifle's sight, the other bots far off; the hero's hit takes its armour and most of its health.
                Vector3 at = hero.transform.position + new Vector3(20f, 0f, 0f);
                // At most 90 half-second steps, about 45 s, ending once both a PoisonZone and a
                // CatBox exist. Each step pulls the bots off and puts the soldier back at its
                // point.
                for (int i = 0; i < 90 && !(Object.FindObjectsOfType<PoisonZone>().Any() && Object.FindObjectsOfType<CatBox>().Any()); i++)
                {
                    Device.KeepBotsAway();
                    soldier.transform.position = at;
                    // The hit lands once, at step 20 (10 s in), with the local player as attacker.
                    if (i == 20)
                        Health(soldier).ReceiveAttack(PhotonNetwork.player, 0, 0, 300, 0f, 0f, Vector3.forward, Vector3.zero);
                    device.Run("wait 0.5");
                }
                // Single asserts that exactly one of each was placed, and the owner checks tie
                // both to the soldier rather than the hero.
                PoisonZone zone = Object.FindObjectsOfType<PoisonZone>().Single();
                CatBox box = Object.FindObjectsOfType<CatBox>().Single();
                Assert.Equal(soldier, zone.OwnerState);
                Assert.Equal(soldier, box.OwnerState);

                // The hero walks into the box, then into the zone.
                soldier.transform.position = new Vector3(-60f, 0f, -60f);
                hero.transform.position = box.transform.position + new Vector3(0.8f, 0f, 0f);
                device.Run("wait 0.3");
                CharacterCC cc = hero.GetComponent<CharacterCC>();
                // Touching the cat box must both slow the hero and start a bleed within 0.3 s.
                Assert.True(cc.IsCCEnabled(CCType.CC_MOVEMENT_SLOW) && cc.IsCCEnabled(CCType.CC_DOT_BLEED));
                hero.transform.position = zone.transform.position + new Vector3(2.5f, 0f, 0f);
                device.Run("wait 0.3");
                Assert.True(cc.IsCCEnabled(CCType.CC_DOT_POISON));
            }
        }

        [Fact]
        public void PlacedObjectsAreKeptToTheirCountsTheOldestGoingFirst()
        {
            using (Device device = new Device())
            {
                CharacterState hero = device.EnterMatch();
                CharacterInventory inventory = hero.GetComponent<CharacterInventory>();
                Vector3 start = hero.transform.position;
                Trap firstTrap = null;
                CatBox firstBox = null;

                // Each round places what is ready: a trap (8 s cooldown) and a cat box (10 s) every round, a turret and a poison zone (12 s) every other.
                for (int round = 0; round < 4; round++)
                {
                    // Each use is made from its own spot, 3 m apart per round and per skill. A
                    // round is four WaitAway(1) calls plus WaitAway(7). If those waits are 1 s and
                    // 7 s, rounds start 11 s apart: the trap and box are ready every round, and
                    // the 12 s skills only in rounds 0 and 2.
                    for (int skill = 1; skill <= 4; skill++)
                    {
                        hero.transform.position = start + new Vector3(round * 3f, 0f, skill * 3f);
                        inventory.UseActiveSkill(skill);
                        device.WaitAway(1);
                    }
                    // ?? keeps the trap and box found in round 0, while each is still the only
                    // one.
                    firstTrap = firstTrap ?? Object.FindObjectsOfType<Trap>().Single();
                    firstBox = firstBox ?? Object.FindObjectsOfType<CatBox>().Single();
                    // Round 2's new turret and zone must leave still only one of each.
                    Assert.Single(Object.FindObjectsOfType<TurretHealth>());
                    Assert.Single(Object.FindObjectsOfType<PoisonZone>());
                    device.WaitAway(7);
                }
                Assert.Equal(3, Object.FindObjectsOfType<Trap>().Length);
                Assert.Equal(3, Object.FindObjectsOfType<CatBox>().Length);
                // Unity's overloaded == reports destroyed objects as null. With four of each
                // placed and three left, the first trap and box must be the ones removed.
                Assert.True(firstTrap == null && firstBox == null);
            }
        }

        [Fact]
        public void TheSpringboardThrowsTheHeroUp()
        {
            using (Device device = new Device())
            {
                CharacterState hero = device.EnterMatch();
                Springboard board = Object.FindObjectsOfType<Springboard>().Single();
                float ground = hero.transform.position.y;
                // Half a metre from the board's centre; one second later the hero must be over 5 m
                // above where it stood.
                hero.transform.position = board.transform.position + new Vector3(0.5f, 0f, 0f);
                device.Run("wait 1");
                Assert.True(hero.transform.position.y > ground + 5f);
            }
        }
    }
}
