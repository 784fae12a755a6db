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
            device.SignInAsGuest();
            device.Run("tap UIPopupGDPR.OnCheckBoxClicked", "tap UIPopupGDPR.OnOkButtonClicked", "wait 1",
                "type UIPopupNickname.textField Tester", "tap UIPopupNickname.OnChangeButton", "wait 2");
            if (mails.Length > 0)
            {
                device.Run("tap UIViewOutgameMain.OnMailBoxButtonClick", "wait 1");
                foreach (int mail in mails.OrderByDescending(n => n))
                    device.Run("tap ListItemPost#" + mail + ".OnReceiveButtonClick", "wait 1", "tap UIPopupAlert.OnAcceptButton");
                device.Run("tap UIPopupMailBox.Close", "wait 1");
            }
            device.Run("tap UIViewOutgameMain.OnBattleButtonClick", "wait 1");
            for (int i = 0; i < 4; i++)
                device.Run("tap UIPopupTutorial.OnNextButton");
            device.Run("wait 1", "tap UIPopupServer.OnStartButton", "wait 1", "tap UIPopupGameMode.OnIOModeButtonClicked", "wait 8");
            return device;
        }

        private static CharacterState Hero()
        {
            return Object.FindObjectsOfType<CharacterState>().Single(n => n.characterIndex == 0);
        }

        private static CharacterState Bot()
        {
            return Object.FindObjectsOfType<CharacterState>().First(n => n.characterIndex > 0 && n.CurrentState == CharacterStateType.ALIVE);
        }

        /// <summary>A hit that takes all health, dealt through the game's own damage call as a shot of the attacker's first weapon would.</summary>
        private static void Kill(CharacterState victim, CharacterState attacker)
        {
            victim.GetComponent<CharacterHealth>().ReceiveAttack(attacker.photonView.owner, attacker.characterIndex, 0, 10000, 0f, 0f, Vector3.forward, Vector3.zero);
        }

        [Fact]
        public void AKillShowsInTheFeedPaysTheKillerAndDropsAFigure()
        {
            using (Device device = InMatch())
            {
                CharacterState hero = Hero();
                CharacterState bot = Bot();
                string botName = bot.GetComponent<CharacterName>().Nickname;
                Kill(bot, hero);
                device.Run("wait 0.5");

                Assert.Contains("~announceDefaultText: You killed " + botName, device.Screen());
                Assert.Contains("~killerText: Tester", device.Screen());
                Assert.Contains("~victimWithoutImageText: " + botName, device.Screen());
                Assert.Equal(10, IngameController.Instance.CurrentStatModel.GoldAcquireFromKill);
                Assert.Equal(1, hero.GetComponent<CharacterScore>().KillCount);
                Assert.True(hero.GetComponent<CharacterScore>().Score > 0);
                DropItem drop = Object.FindObjectsOfType<DropItem>().Single();

                hero.transform.position = drop.transform.position;
                device.Run("wait 0.5");
                Assert.Single(IngameController.Instance.CurrentStatModel.CollectedDebrisList);
            }
        }
    }
}
