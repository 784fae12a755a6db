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
                CharacterState hero = device.EnterMatch();
                Assert.Equal(CharacterStateType.ALIVE, hero.CurrentState);
                Assert.Contains(Device.Bots(), n => n.CurrentState == CharacterStateType.ALIVE);
                Assert.True(UIManager.Instance.IsCanvasShowing("Fixed HUD Canvas"));
                Assert.Contains("~hpInfoText: 300/300", device.Screen());
                Assert.Contains("~nickNameText: Tester", device.Screen());
            }
        }
    }
}
