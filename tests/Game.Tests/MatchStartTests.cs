/*
 * Checks that a free-for-all match starts with the hero's HUD and live characters. The device
 * enters the lobby and starts a battle, then the test reads the screen's named text nodes and the
 * characters' states.
 */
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
                device.EnterLobby();
                device.StartBattle(seconds: 5);
                // The hit and range warnings wait for their events.
                Assert.Contains("~hpInfoText: 300/300", device.Screen());
                Assert.DoesNotContain(device.Screen(), n => n.StartsWith("~reflectInfo") || n.StartsWith("~outOfRangeWarning"));
                // Three more seconds pass before the hero, the bots and the fixed HUD canvas are
                // checked. The HP text must still read full.
                device.Run("wait 3");
                CharacterState hero = Device.Hero();
                Assert.Equal(CharacterStateType.ALIVE, hero.CurrentState);
                Assert.Contains(Device.Bots(), n => n.CurrentState == CharacterStateType.ALIVE);
                Assert.True(UIManager.Instance.IsCanvasShowing("Fixed HUD Canvas"));
                Assert.Contains("~hpInfoText: 300/300", device.Screen());
                Assert.Contains("~nickNameText: Tester", device.Screen());
            }
        }
    }
}
