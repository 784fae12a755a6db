/*
 * Two end-to-end tests drive the game through a Device, which runs text commands such as "wait"
 * and "tap" and lists the on-screen texts as "~name: value" lines. Each test enters the lobby and
 * starts a battle through the mode button's handler name, then checks components, singletons and
 * screen texts as game time advances. The first seeds Random, places the hero and two bots, and
 * polls until the bots have seen a target, moved, hurt someone and used a skill. It then checks a
 * bead pickup and a bot's respawn as a released hero with that hero's weapon. The second plays
 * team deathmatch through kills, the hero's death and respawn HUDs, victory at 30, trophies and
 * their saving to backend files.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BotAndTeamTests
    {
        /// <summary>
        /// The lobby comes first, then StartBattle, which is given the name of the lobby button
        /// handler for the wanted mode.
        /// </summary>
        private static void EnterMatch(Device device, string mode)
        {
            device.EnterLobby();
            device.StartBattle(mode, 5);
        }

        [Fact]
        public void BotsTargetMoveFireUseSkillsPickUpBeadsAndRespawnAsAHero()
        {
            using (Device device = new Device())
            {
                // A fixed seed makes the bots' choices repeatable.
                Random.InitState(3);
                EnterMatch(device, "OnIOModeButtonClicked");
                CharacterState[] bots = Device.Bots();
                // At least two bots are needed because the next lines place bots[0] and bots[1].
                Assert.True(bots.Length >= 2);
                // The test puts the hero in a far corner and two bots face to face, as spawn points would.
                Device.Hero().GetComponent<CharacterMovement>().Reset(new Vector3(90f, 0f, 90f));
                bots[0].GetComponent<CharacterMovement>().Reset(new Vector3(-3f, 0f, -80f));
                bots[1].GetComponent<CharacterMovement>().Reset(new Vector3(3f, 0f, -80f));
                // One tick passes before start is read, so later movement is measured from the
                // placed spots.
                device.Run("wait 0.1");
                Vector3[] start = bots.Select(n => n.transform.position).ToArray();
                bool seen = false, moved = false, hurt = false, skill = false;
                // Runs at most 150 steps of "wait 0.1", 15 units of game time, and stops early
                // once all four flags are set; each flag only ever goes from false to true through
                // |=, so a behaviour seen in one step counts.
                for (int frame = 0; frame < 150 && !(seen && moved && hurt && skill); frame++)
                {
                    device.Run("wait 0.1");
                    for (int i = 0; i < bots.Length; i++)
                    {
                        seen |= bots[i].GetComponent<CharacterAI>().IsRecentlyTargetCharacterVisible;
                        // Only a move of more than 1 unit from the recorded start counts; smaller
                        // drift does not.
                        moved |= Vector3.Distance(start[i], bots[i].transform.position) > 1f;
                        skill |= bots[i].GetComponent<CharacterInventory>().IsUsingSkill;
                    }
                    // The hero stands still and never fires: every hit comes from a bot.
                    hurt |= Object.FindObjectsOfType<CharacterHealth>().Any(n => n.Hp < n.MaxHP);
                }
                Assert.True(seen, "no bot saw its target");
                Assert.True(moved, "no bot moved");
                Assert.True(hurt, "no bot hit anyone");
                Assert.True(skill, "no bot used a skill");

                // The test puts a bot on a bead, as the bot walks over one.
                CharacterState bot = bots.First(n => n.CurrentState == CharacterStateType.ALIVE);
                // First() throws if no EXP bead exists, which fails the test here rather than at
                // the asserts.
                Bead bead = Object.FindObjectsOfType<Bead>().First(n => n.BeadType == BeadType.EXP);
                float exp = bot.GetComponent<CharacterScore>().Exp;
                bot.transform.position = bead.transform.position;
                device.Run("wait 0.1");
                // Pickup shows as the bead object deactivated and Exp above the value read before
                // the bot was moved.
                Assert.False(bead.gameObject.activeSelf);
                Assert.True(bot.GetComponent<CharacterScore>().Exp > exp);

                // The hero's hit kills the bot; it comes back under a new name as a released hero with that hero's weapon.
                string nickname = bot.GetComponent<CharacterName>().Nickname;
                // The second argument, 0, is the attacker's characterIndex, here the hero's; the
                // team test passes the killer's index in the same slot. The 100000 hit repeats at
                // most 10 times with half-unit waits and stops once the bot leaves ALIVE.
                for (int i = 0; i < 10 && bot.CurrentState == CharacterStateType.ALIVE; i++)
                {
                    bot.GetComponent<CharacterHealth>().ReceiveAttack(PhotonNetwork.player, 0, 0, 100000, 0f, 0f, Vector3.forward, Vector3.zero);
                    device.Run("wait 0.5");
                }
                Assert.NotEqual(CharacterStateType.ALIVE, bot.CurrentState);
                // Gives the bot up to 10 waits of 1 unit to come back.
                for (int i = 0; i < 10 && bot.CurrentState != CharacterStateType.ALIVE; i++)
                    device.Run("wait 1");
                Assert.Equal(CharacterStateType.ALIVE, bot.CurrentState);
                Assert.Equal(bot.GetComponent<CharacterHealth>().MaxHP, bot.GetComponent<CharacterHealth>().Hp);
                // A changed nickname, a released character id and that character's weapon together
                // show the bot came back as another hero.
                Assert.NotEqual(nickname, bot.GetComponent<CharacterName>().Nickname);
                Assert.Contains(ServerNetworkManager.Instance.BalanceInfo.CharacterList, n => n.IsReleased && n.Id == bot.CharacterId);
                Assert.Equal(Weapons[bot.CharacterId], bot.GetComponent<CharacterInventory>().CurrentWeapon.WeaponId);
            }
        }

        [Fact]
        public void TeamDeathmatchScoresKillsMakesTheDeadWaitAndEndsAtTheGoalWithTrophies()
        {
            using (Device device = new Device())
            {
                // This seed draws "Win 2 games" as the new player's daily quest.
                Random.InitState(13);
                // Team mode opens at the balance's unlock level, 1: a new player may start it.
                EnterMatch(device, "OnTeamModeButtonClicked");
                Assert.Equal(GameplayModeType.TEAM_DEATHMATCH, RealtimeNetworkManager.Instance.GameplayMode);
                CharacterState[] characters = Object.FindObjectsOfType<CharacterState>();
                CharacterState hero = characters.Single(n => n.characterIndex == 0);
                CharacterTeamType ally = hero.GetComponent<CharacterTeam>().Team;
                Assert.NotEqual(CharacterTeamType.NONE, ally);
                // Each team must hold exactly half: with 10 characters, 5 and 5. With an odd count
                // both teams would need n / 2 rounded down, which cannot add up to n, so these
                // asserts need an even number of characters.
                Assert.Equal(characters.Length / 2, characters.Count(n => n.GetComponent<CharacterTeam>().Team == CharacterTeamType.TEAM_1));
                Assert.Equal(characters.Length / 2, characters.Count(n => n.GetComponent<CharacterTeam>().Team == CharacterTeamType.TEAM_2));
                Assert.Contains("~goalScoreText: 30", device.Screen());

                // The ally score is read before the kill so the check below is relative: 0 before
                // means "~allyScoreText: 1" after.
                int allyScore = ally == CharacterTeamType.TEAM_1 ? TeamController.Instance.Team1Score : TeamController.Instance.Team2Score;
                // The hero is the attacker in this loop (index 0), so this kill is the hero's
                // first, hence TotalKillCount 1.
                CharacterState enemy = characters.First(n => n.GetComponent<CharacterTeam>().Team != ally && n.CurrentState == CharacterStateType.ALIVE);
                for (int i = 0; i < 10 && enemy.CurrentState == CharacterStateType.ALIVE; i++)
                {
                    enemy.GetComponent<CharacterHealth>().ReceiveAttack(PhotonNetwork.player, 0, 0, 100000, 0f, 0f, Vector3.forward, Vector3.zero);
                    device.Run("wait 0.5");
                }
                Assert.Equal(1, hero.GetComponent<CharacterScore>().TotalKillCount);
                Assert.Contains("~allyScoreText: " + (allyScore + 1), device.Screen());

                // An enemy bot's hit kills the hero, who waits to respawn.
                CharacterState killer = characters.First(n => n.GetComponent<CharacterTeam>().Team != ally && n.CurrentState == CharacterStateType.ALIVE);
                for (int i = 0; i < 10 && hero.CurrentState == CharacterStateType.ALIVE; i++)
                {
                    // The enemy's characterIndex goes in the attacker slot, so the kill scores for
                    // the enemy team, checked below as its score of 1.
                    hero.GetComponent<CharacterHealth>().ReceiveAttack(PhotonNetwork.player, killer.characterIndex, 0, 100000, 0f, 0f, Vector3.forward, Vector3.zero);
                    device.Run("wait 0.5");
                }
                // Three units after death the waiting HUD is up, and the HUD replaces the fixed
                // one while the countdown shows 10.
                device.Run("wait 3");
                Assert.True(UIManager.Instance.IsCanvasShowing("Respawn Waiting HUD Canvas"));
                Assert.False(UIManager.Instance.IsCanvasShowing("Fixed HUD Canvas"));
                Assert.Contains("~respawnTimeInfoText: Respawn in 10", device.Screen());
                Assert.DoesNotContain("~vipBadgeText: VIP", device.Screen());
                Assert.Equal(1, ally == CharacterTeamType.TEAM_1 ? TeamController.Instance.Team2Score : TeamController.Instance.Team1Score);
                // Waiting 11 units outlasts the 10-unit countdown, after which the respawn HUD
                // takes the waiting HUD's place.
                device.Run("wait 11");
                Assert.False(UIManager.Instance.IsCanvasShowing("Respawn Waiting HUD Canvas"));
                Assert.True(UIManager.Instance.IsCanvasShowing("Respawn HUD Canvas"));
                Assert.DoesNotContain(device.Screen(), n => n.Contains("RespawnDescText") || n.Contains("respawnTicketDescText"));
                // Run takes several commands in order: the tap calls the named handler, then the
                // wait lets the respawn finish.
                device.Run("tap UIViewRespawnHUD.OnRespawnButtonClicked", "wait 5");
                Assert.Equal(CharacterStateType.ALIVE, hero.CurrentState);
                Assert.Contains("~hpInfoText: 300/300", device.Screen());

                // The hero's hits kill enemies as they come back, until its team reaches the goal.
                for (int i = 0; i < 400 && !UIManager.Instance.IsCanvasShowing("Team Result HUD Canvas"); i++)
                {
                    // characters was found at the start; a respawned enemy is the same object, so
                    // this filter picks it up again once it is ALIVE.
                    foreach (CharacterState target in characters.Where(n => n.GetComponent<CharacterTeam>().Team != ally && n.CurrentState == CharacterStateType.ALIVE))
                        target.GetComponent<CharacterHealth>().ReceiveAttack(PhotonNetwork.player, 0, 0, 100000, 0f, 0f, Vector3.forward, Vector3.zero);
                    device.Run("wait 0.5");
                }
                Assert.True(UIManager.Instance.IsCanvasShowing("Team Result HUD Canvas"));
                List<string> result = device.Screen();
                Assert.Contains("~gameResultText: Victory", result);
                Assert.Contains("~allyTeamScoreText: 30", result);
                int trophies = PlayerInfoManager.Instance.lastTeamBattleTrophyIncrement;
                Assert.True(trophies == 5 || trophies == 6, "a win gives 5 trophies, 6 for the MVP");
                Assert.Contains("~trophyResultText: +" + trophies, result);

                // The result screen goes back to the lobby by itself.
                device.Run("wait 8");
                Assert.Contains("~myTropyChangeCountText: " + trophies, device.Screen());
                Assert.Contains("~myCurrentTropyCountText: " + trophies, device.Screen());
                // This is the quest that seed 13 drew at the start, so the win can advance it.
                Assert.Equal(QuestType.WIN, ServerNetworkManager.Instance.UserInventory.CurrentQuest.Type);
                device.Run("tap UIPopupTeamModeResult.Close", "wait 1");
                Assert.Contains("~trophyCountText: " + trophies, device.Screen());
                // The one win counts toward the two-win quest.
                Assert.Contains("~questProgressText: 1/2", device.Screen());
                Assert.Equal(trophies, ServerNetworkManager.Instance.UserInfo.trophyCount);
                // Joins the text of every file under the device's backend folder and strips
                // spaces, so the JSON field matches however it is spaced; the trophies are shown
                // to be written out, not only held in memory.
                Assert.Contains("\"trophyCount\":" + trophies, string.Join("", Directory.GetFiles(Path.Combine(device.Folder, "backend"), "*", SearchOption.AllDirectories).Select(File.ReadAllText)).Replace(" ", ""));
            }
        }

        /// <summary>
        /// Expected weapon per character id after a respawn as a hero; an id missing here makes the
        /// lookup above throw KeyNotFoundException.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, string> Weapons = new System.Collections.Generic.Dictionary<string, string>
        {
            { "character_001_soldier", "weapon_rifle" }, { "character_002_knight", "weapon_sword" },
            { "character_005_jumper", "weapon_launcher" }, { "character_103_coa", "weapon_missile" },
        };
    }
}
