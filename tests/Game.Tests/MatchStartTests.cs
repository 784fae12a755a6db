using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MatchStartTests
    {
        [Fact]
        public void FreeForAllSpawnsTheHeroAndBotsAndShowsTheHud()
        {
            using (Device device = new Device())
            {
                device.SignInAsGuest();
                device.Run("tap UIPopupGDPR.OnCheckBoxClicked", "tap UIPopupGDPR.OnOkButtonClicked", "wait 1",
                    "type UIPopupNickname.textField Tester", "tap UIPopupNickname.OnChangeButton", "wait 2",
                    "tap UIViewOutgameMain.OnBattleButtonClick", "wait 1");
                for (int i = 0; i < 4; i++)
                    device.Run("tap UIPopupTutorial.OnNextButton");
                device.Run("wait 1", "tap UIPopupServer.OnStartButton", "wait 1");
                Assert.Contains("~ioModeText: Free for all", device.Screen());

                device.Run("tap UIPopupGameMode.OnIOModeButtonClicked", "wait 5");
                // The hit and range warnings wait for their events.
                Assert.Contains("~hpInfoText: 300/300", device.Screen());
                Assert.DoesNotContain(device.Screen(), n => n.StartsWith("~reflectInfo") || n.StartsWith("~outOfRangeWarning"));
                device.Run("wait 3");

                CharacterState[] characters = Object.FindObjectsOfType<CharacterState>();
                CharacterState hero = characters.Single(n => n.characterIndex == 0);
                Assert.Equal(CharacterStateType.ALIVE, hero.CurrentState);
                Assert.Contains(characters, n => n.characterIndex > 0 && n.CurrentState == CharacterStateType.ALIVE);
                Assert.True(UIManager.Instance.IsCanvasShowing("Fixed HUD Canvas"));
                Assert.Contains("~hpInfoText: 300/300", device.Screen());
                Assert.Contains("~nickNameText: Tester", device.Screen());
            }
        }
    }
}
