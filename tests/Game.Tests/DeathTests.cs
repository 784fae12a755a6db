/*
 * Checks what happens when characters die in a free-for-all: the kill feed, gold and the victim's
 * dropped figure; respawning by ticket, by gems or by an ad; the scoreboard; and leaving to the
 * lobby. InMatch builds a signed-in player in a running match, optionally after claiming mails.
 * KillBots and KillHero then advance game time in small steps until a kill count is reached or the
 * hero is dead. Kill lands each of their lethal hits through the game's own damage call. Each test
 * owns its Device in a using block, and the checks read both game objects and the text lines that
 * Screen returns.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DeathTests
    {
        /// <summary>Signs a new player in, claims the mail named (1 gems, 3 respawn tickets) and starts a free-for-all.</summary>
        private static Device InMatch(params int[] mails)
        {
            Device device = new Device();
            device.EnterLobby();
            // With no mail numbers the mailbox is never opened, so InMatch() leaves the player
            // with a new player's inventory and no respawn tickets.
            if (mails.Length > 0)
            {
                device.Run("tap UIViewOutgameMain.OnMailBoxButtonClick", "wait 1");
                // Mails are claimed from the highest row down, so InMatch(1, 3) taps
                // ListItemPost#3 before #1; if a claimed post leaves the list, the rows still to
                // be claimed keep their numbers. Each claim's alert is accepted before the next
                // tap.
                foreach (int mail in mails.OrderByDescending(n => n))
                    device.Run("tap ListItemPost#" + mail + ".OnReceiveButtonClick", "wait 1", "tap UIPopupAlert.OnAcceptButton");
                device.Run("tap UIPopupMailBox.Close", "wait 1");
            }
            device.StartBattle();
            return device;
        }

        private static CharacterState Bot()
        {
            // Takes the first living bot in character-index order, or null when every bot is dead;
            // both callers check for null before hitting.
            return Device.Bots().FirstOrDefault(n => n.CurrentState == CharacterStateType.ALIVE);
        }

        /// <summary>The hero kills living bots until it has that many more kills (a bot just respawned is shielded and takes no hit).</summary>
        private static CharacterState KillBots(Device device, CharacterState hero, int kills)
        {
            CharacterScore score = hero.GetComponent<CharacterScore>();
            // The goal is relative to the kills already made, so a hero that already has 3 kills
            // and is asked for 2 more stops at 5.
            int goal = score.KillCount + kills;
            CharacterState victim = null;
            // The loop is bounded at 400 steps of 0.04 s, about 16 seconds of play. If the goal is
            // not reached, it simply ends and returns the last bot hit, leaving the test's
            // assertions to fail. It returns null if no bot was ever alive.
            for (int i = 0; i < 400 && score.KillCount < goal; i++)
            {
                CharacterState bot = Bot();
                if (bot != null)
                {
                    victim = bot;
                    // A shielded bot takes the hit without dying, so the kill count stays the same
                    // and the next step tries again, possibly on another bot.
                    Kill(bot, hero);
                }
                // Game time must pass between hits, so that a death is processed and counted
                // before the loop's condition reads KillCount again.
                device.Run("wait 0.04");
            }
            return victim;
        }

        /// <summary>A living bot kills the hero once its respawn shield is gone; the respawn menu opens when the hero is dead.</summary>
        private static void KillHero(Device device, CharacterState hero)
        {
            // The loop makes at most 60 tries, 0.25 s apart, about 15 seconds in all, and stops as
            // soon as the hero is no longer alive.
            for (int i = 0; i < 60 && hero.CurrentState == CharacterStateType.ALIVE; i++)
            {
                if (Bot() != null)
                    Kill(hero, Bot());
                device.Run("wait 0.25");
            }
            // The extra 3.5 s gives the respawn menu time to open before callers read the screen.
            device.Run("wait 3.5");
        }

        /// <summary>A hit that takes all health, dealt through the game's own damage call as a shot of the attacker's first weapon would.</summary>
        private static void Kill(CharacterState victim, CharacterState attacker)
        {
            // The damage is 10000 with a critical value of 0f; FightTests shows that 1f there adds
            // 15%. The attacker's owner and character index make the victim's death count as the
            // attacker's kill.
            victim.GetComponent<CharacterHealth>().ReceiveAttack(attacker.photonView.owner, attacker.characterIndex, 0, 10000, 0f, 0f, Vector3.forward, Vector3.zero);
        }

        [Fact]
        public void AKillShowsInTheFeedPaysTheKillerAndDropsTheVictimsFigure()
        {
            using (Device device = new Device())
            {
                // A seed whose first victim is a soldier: its figure drops where the hero can pick it up.
                Random.InitState(6);
                // EnterMatch does not restart the game, so the seed set just above still governs
                // which bot dies first.
                CharacterState hero = device.EnterMatch();
                CharacterState bot = KillBots(device, hero, 1);
                string botName = bot.GetComponent<CharacterName>().Nickname;

                Assert.Contains("~announceDefaultText: You killed " + botName, device.Screen());
                Assert.Contains("~killerText: Tester", device.Screen());
                Assert.Contains("~victimWithoutImageText: " + botName, device.Screen());
                // A single kill pays 10 gold, counted in the match's stat model.
                Assert.Equal(10, IngameController.Instance.CurrentStatModel.GoldAcquireFromKill);
                Assert.Equal(1, hero.GetComponent<CharacterScore>().KillCount);
                Assert.True(hero.GetComponent<CharacterScore>().Score > 0);
                // The drop taken is the one nearest to where the bot died, so a drop left by some
                // other character cannot be mistaken for it.
                DropItem drop = Engine.FindObjects(typeof(DropItem), true).Cast<DropItem>().OrderBy(n => Vector3.Distance(n.transform.position, bot.transform.position)).First();
                Assert.Equal(new[] { "character_001_soldier" }, drop.itemsToGive);

                // Moving the hero onto the drop and waiting half a second picks it up. The figure
                // is then counted once as debris, while bead gold stays 0.
                hero.transform.position = drop.transform.position;
                device.Run("wait 0.5");
                DebrisModel figure = IngameController.Instance.CurrentStatModel.CollectedDebrisList.Single();
                Assert.Equal("character_001_soldier", figure.Id);
                Assert.Equal(1, figure.Count);
                Assert.Equal(0, IngameController.Instance.CurrentStatModel.GoldAcquireFromBead);
            }
        }

        [Fact]
        public void AResignedHeroRespawnsAsTheChosenHeroForATicketAndThreeStarsKeepTheirScoreForGems()
        {
            // Mail 1 gives the gems and mail 3 the respawn tickets, as InMatch's summary states.
            using (Device device = InMatch(1, 3))
            {
                CharacterState hero = Device.Hero();
                // Escape opens the quit question; accepting it makes the hero die, which then
                // opens the respawn menu.
                device.Run("key Escape", "wait 0.2", "tap UIPopupAlert.OnAcceptButton", "wait 3.5");
                Assert.Equal(CharacterStateType.DEAD, hero.CurrentState);
                Assert.Contains("~respawnCountLimitedText: x5", device.Screen());

                // Profile row 2 is chosen as the next hero, and the assertions below show that it
                // is the soldier.
                device.Run("tap ListItemIngameProfile#2.SelectProfile", "tap UIViewRespawnHUD.respawnButton", "wait 4");
                Assert.Equal(CharacterStateType.ALIVE, hero.CurrentState);
                Assert.Equal("character_001_soldier", hero.CharacterId);
                // The ticket count falls from the five shown in the menu to 4.
                Assert.Equal(4, ServerNetworkManager.Instance.UserInventory.RespawnTicket);

                KillBots(device, hero, 3);
                int score = hero.GetComponent<CharacterScore>().Score;
                Assert.Equal(3, hero.GetComponent<CharacterScore>().Star);
                KillHero(device, hero);
                // With three stars, the gem succession offer costs 15 gems.
                Assert.Contains("~successionRespawnGemButtonText: 15", device.Screen());

                device.Run("tap UIViewRespawnHUD.OnGemSuccessionResapwnButtonClicked", "wait 4");
                Assert.Equal(CharacterStateType.ALIVE, hero.CurrentState);
                // The gems fall from 100 to 85 (100 - 15), the tickets fall from 4 to 3 as well,
                // and the score from before the death is kept.
                Assert.Equal(85, ServerNetworkManager.Instance.UserInventory.GemCount);
                Assert.Equal(3, ServerNetworkManager.Instance.UserInventory.RespawnTicket);
                Assert.Equal(score, hero.GetComponent<CharacterScore>().Score);
            }
        }
        [Fact]
        public void WithoutTicketsAnAdRespawnsWithTheScoreKeptOnceThenUnlocksTheRespawnButton()
        {
            using (Device device = InMatch())
            {
                CharacterState hero = Device.Hero();
                KillBots(device, hero, 3);
                int score = hero.GetComponent<CharacterScore>().Score;
                KillHero(device, hero);
                // With no tickets, the only succession offer is the ad.
                Assert.Contains("~successionRespawnAdsButtonText: Respawn (watch ad)", device.Screen());

                device.Run("tap UIViewRespawnHUD.OnAdsSuccessionResapwnButtonClicked", "wait 4");
                Assert.Equal(CharacterStateType.ALIVE, hero.CurrentState);
                Assert.Equal(score, hero.GetComponent<CharacterScore>().Score);
                // The kept death does not put the top score below the bots.
                System.Collections.Generic.List<string> screen = device.Screen();
                // The line after rank 1's number is its name, so the hero, keeping its score,
                // still ranks first.
                Assert.Equal("~nameText: Tester", screen[screen.IndexOf("~numberText: 1") + 1]);

                // This is the second death after the ad succession; the assertions that follow
                // check the single shared stat model and the locked respawn button.
                KillHero(device, hero);
                // Both lives share one stat model, which the battle result counts once.
                BattleResult result = PlayerInfoManager.Instance.lastBattleResult;
                StatModel lives = Assert.Single(result.CharacterStatList);
                Assert.Equal(lives.GoldAcquireFromBead + lives.GoldAcquireFromKill + lives.GoldAcquireFromMultikill + lives.GoldAcquireFromRank, result.TotalGold);
                Assert.DoesNotContain("~successionRespawnAdsButtonText: Respawn (watch ad)", device.Screen());
                Assert.Contains("~adsRespawnDescText: Respawn for free?", device.Screen());
                // While the respawn button is locked, the tap fails and Run's printed output says
                // so; the hero stays dead.
                Assert.Contains("tap failed", device.Run("tap UIViewRespawnHUD.respawnButton", "wait 4"));
                Assert.Equal(CharacterStateType.DEAD, hero.CurrentState);

                // Watching the free-respawn ad unlocks the button. The hero then respawns with its
                // score reset to 0 and no ticket spent.
                device.Run("tap UIViewRespawnHUD.OnAdsRespawnButtonClicked", "wait 1", "tap UIViewRespawnHUD.respawnButton", "wait 4");
                Assert.Equal(CharacterStateType.ALIVE, hero.CurrentState);
                Assert.Equal(0, hero.GetComponent<CharacterScore>().Score);
                Assert.Equal(0, ServerNetworkManager.Instance.UserInventory.RespawnTicket);
            }
        }

        [Fact]
        public void TheScoreboardPutsTheHeroWithTwoKillsFirstWithItsScore()
        {
            using (Device device = InMatch())
            {
                CharacterState hero = Device.Hero();
                KillBots(device, hero, 2);
                System.Collections.Generic.List<string> screen = device.Screen();
                // IndexOf finds the rank-1 row; its name and its score follow on the next two
                // lines.
                int first = screen.IndexOf("~numberText: 1");
                Assert.Equal("~nameText: Tester", screen[first + 1]);
                Assert.Equal("~scoreText: " + hero.GetComponent<CharacterScore>().Score, screen[first + 2]);
            }
        }

        [Fact]
        public void LeavingAfterADeathReportsTheResultAndShowsTheRewardsInTheLobby()
        {
            using (Device device = InMatch())
            {
                // The killer's name is read before the hero dies. KillHero picks its attacker with
                // the same first-living-bot query.
                string killer = Bot().GetComponent<CharacterName>().Nickname;
                KillHero(device, Device.Hero());
                Assert.Contains("~announceDefaultText: Killed by " + killer, device.Screen());
                // Backing out of the quit question lets the countdown to the lobby go on.
                device.Run("key Escape", "wait 0.2", "tap UIPopupAlert.OnCancelButton");
                // The countdown line is captured so that, 2 s later, its absence shows the
                // countdown kept running.
                string countdown = device.Screen().First(n => n.StartsWith("~titleText: Respawn in"));
                device.Run("wait 2");
                Assert.DoesNotContain(countdown, device.Screen());
                // Quitting from the respawn menu ends the match and reports the result; the 5 s
                // wait lets the lobby and its result popup come up.
                device.Run("tap UIViewRespawnHUD.OnQuitButtonClicked", "wait 5");
                int gold = ServerNetworkManager.Instance.UserInventory.GoldCount;
                StatModel soldier = ServerNetworkManager.Instance.UserInfo.CharacterStatList.Single(n => n.CharacterId == "character_001_soldier");
                // The gold is at least the 10 that one kill pays. The soldier's stats record one
                // play and one death.
                Assert.True(gold >= 10);
                Assert.Equal(1, soldier.PlayCount);
                Assert.Equal(1, soldier.DeathCount);
                // A new player's first match gives a free respawn ticket.
                Assert.Equal(1, ServerNetworkManager.Instance.UserInventory.RespawnTicket);
                Assert.Contains("~titleText: Result", device.Screen());
                // The result popup shows the same gold total as the inventory.
                Assert.Contains("~rewardDesc: x " + gold, device.Screen());

                // Reopening the app on the same data folder must show the reported gold kept.
                device.Start();
                device.Run("wait 2");
                Assert.Equal(gold, ServerNetworkManager.Instance.UserInventory.GoldCount);
            }
        }
    }
}
