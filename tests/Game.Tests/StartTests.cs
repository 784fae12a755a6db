/*
 * Starts a fresh device and checks that the guest signs in to a lobby at level 1, with no gems or
 * gold, the soldier shown and two characters owned. The device is then restarted, and the test
 * checks that the same unique id returns without the guest prompt.
 */
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void NewPlayerReachesTheLobbyAndIsTheSamePlayerAfterARestart()
        {
            using (Device device = new Device())
            {
                Assert.Contains("~guestText: Guest", device.Screen());

                device.SignIn();

                var screen = device.Screen();
                Assert.Contains("~levelText: 1", screen);
                Assert.Contains("~gemText: 0", screen);
                Assert.Contains("~goldText: 0", screen);
                Assert.Contains("~characterLastName: Soldier", screen);
                Assert.Equal(2, ServerNetworkManager.Instance.UserInventory.PurchasedCharacterList.Count);
                string player = ServerNetworkManager.Instance.UserInfo.UniqueId;
                Assert.False(string.IsNullOrEmpty(player));

                // Restarting and waiting 3 s lets the game sign in again on its own.
                device.Start();
                device.Run("wait 3");

                Assert.Equal(player, ServerNetworkManager.Instance.UserInfo.UniqueId);
                Assert.Contains("~levelText: 1", device.Screen());
                Assert.DoesNotContain("~guestText: Guest", device.Screen());
            }
        }
    }
}
