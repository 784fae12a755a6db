using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
    public class ShopTests
    {
        /// <summary>A new player in the lobby: consent, a nickname, the news closed.</summary>
        private static void EnterLobby(Device device)
        {
            device.SignInAsGuest();
            device.Run("tap UIPopupGDPR.OnCheckBoxClicked", "tap UIPopupGDPR.OnOkButtonClicked", "wait 1",
                "type UIPopupNickname.textField Tester", "tap UIPopupNickname.OnChangeButton", "wait 1",
                "tap UIPopupNotice.Close", "wait 1");
        }

        /// <summary>The coupon WELCOME's 100 gems, redeemed as the coupon popup does.</summary>
        private static void RedeemWelcomeCoupon(Device device)
        {
            UnityEngine.Object.FindObjectOfType<OutgameController>().RedeemCoupon("WELCOME", null);
            device.Run("wait 1", "tap UIPopupAlert.OnAcceptButton", "wait 1");
        }

        private static InventoryModel Inventory
        {
            get { return ServerNetworkManager.Instance.UserInventory; }
        }

        [Fact]
        public void GoodsAreBoughtWithGemsAndTooFewGemsShowTheMessage()
        {
            using (Device device = new Device())
            {
                EnterLobby(device);
                device.Run("tap UIViewOutgameMain.OnShopButtonClick 4", "wait 1", "tap ListItemGold#1.OnPurchaseButton", "wait 1");
                Assert.Contains("~contentText: Not enough gems.", device.Screen());
                device.Run("tap UIPopupAlert.OnAcceptButton", "wait 1");

                RedeemWelcomeCoupon(device);
                device.Run("tap UIPopupShop.OnTapButtonClicked 4", "wait 1", "tap ListItemGold#1.OnPurchaseButton", "wait 1");
                List<string> screen = device.Screen();
                Assert.Contains("~contentText: Thank you!", screen);
                Assert.Contains("~goldText: 1,000", screen);
                Assert.Contains("~gemText: 90", screen);

                device.Run("tap UIPopupAlert.OnAcceptButton", "tap UIPopupShop.OnTapButtonClicked 2", "wait 1", "tap ListItemBooster#1.OnPurchaseButton", "wait 1");
                Assert.Equal(40, Inventory.GemCount);
                Assert.True(Inventory.GoldBoosterEndTime > 0);
                Assert.NotEqual("~gold2xText: 00:00", device.Screen().Find(line => line.StartsWith("~gold2xText")));
            }
        }
    }
}
