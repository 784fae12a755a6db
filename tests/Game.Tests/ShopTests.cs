/*
 * Drives a running game through its shop, ranking and offer-wall screens with Device: it taps
 * named UI handlers, waits simulated seconds and reads the screen as "~name: text" lines, then
 * checks both the screen and the player's inventory from ServerNetworkManager. Coupons seed the
 * currency. The asserts show a new player starting with 0 gems and 0 gold, WELCOME adding 100 gems
 * and GOLDRUSH adding 5000 gold. The ranking tests also write season and ranking files into the
 * device's backend folder, and they restart the device so the game reads those files.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class ShopTests
    {
        /// <summary>
        /// Read anew on each use and not cached, so after device.Start the asserts see the
        /// inventory of the restarted session.
        /// </summary>
        private static InventoryModel Inventory
        {
            get { return ServerNetworkManager.Instance.UserInventory; }
        }

        [Fact]
        public void GoodsAreBoughtWithGemsAndTooFewGemsShowTheMessage()
        {
            using (Device device = new Device())
            {
                device.EnterLobby();
                // Tab 4 opens on the gold goods, and the first of them is paid in gems. With no
                // gems yet the purchase is refused with an alert, which must be accepted before
                // the shop can close.
                device.Run("tap UIViewOutgameMain.OnShopButtonClick 4", "wait 1", "tap ListItemGold#1.OnPurchaseButton", "wait 1");
                Assert.Contains("~contentText: Not enough gems.", device.Screen());
                device.Run("tap UIPopupAlert.OnAcceptButton", "wait 1", "tap UIPopupShop.Close", "wait 1");

                // Worked from the asserts: WELCOME adds 100 gems, and the first gold item costs 10
                // of them and gives 1,000 gold, leaving the 90 shown.
                device.RedeemCoupon("WELCOME");
                device.Run("tap UIViewOutgameMain.OnShopButtonClick 4", "wait 1", "tap ListItemGold#1.OnPurchaseButton", "wait 1");
                List<string> screen = device.Screen();
                Assert.Contains("~contentText: Thank you!", screen);
                Assert.Contains("~goldText: 1,000", screen);
                Assert.Contains("~gemText: 90", screen);

                // Tab 2 holds the boosters. The first costs 50 gems, taking 90 down to 40, and
                // starts a gold booster whose countdown is no longer 00:00.
                device.Run("tap UIPopupAlert.OnAcceptButton", "tap UIPopupShop.OnTapButtonClicked 2", "wait 1", "tap ListItemBooster#1.OnPurchaseButton", "wait 1");
                Assert.Equal(40, Inventory.GemCount);
                Assert.True(Inventory.GoldBoosterEndTime > 0);
                Assert.NotEqual("~gold2xText: 00:00", device.Screen().Find(line => line.StartsWith("~gold2xText")));
            }
        }

        [Fact]
        public void GachaBoxesOpenWithGemsAndFreeAfterAnAdAndTheFiguresGoToTheInventory()
        {
            using (Device device = new Device())
            {
                device.EnterLobby();
                device.RedeemCoupon("WELCOME");
                // Box 3 costs more than the 100 gems WELCOME gives, so it shows the shortage
                // alert.
                device.Run("tap UIViewOutgameMain.OnShopButtonClick 0", "wait 1", "tap UIPopupShop.OnTapButtonClicked 1", "wait 1", "tap ListItemGacha#3.OnGachaButton", "wait 1");
                Assert.Contains("~contentText: Not enough gems.", device.Screen());

                // Box 2 costs exactly 100 gems, leaving 0, and yields 30 figure pieces. The
                // six-second wait lets the box open and its result popup appear.
                device.Run("tap UIPopupAlert.OnAcceptButton", "wait 1", "tap ListItemGacha#2.OnGachaButton", "wait 6");
                Assert.Equal(0, Inventory.GemCount);
                Assert.Equal(30, Inventory.OwnedDebrisList.Sum(n => n.Count));
                List<string> screen = device.Screen();
                Assert.Contains("~titleText: You got", screen);
                // At least one figure line in the result must show a count above x0.
                Assert.Contains(screen, line => line.StartsWith("~characterCountText: x") && line != "~characterCountText: x0");

                // Box 1 is opened after an ad. It costs no gems, adds 10 pieces (30 to 40) and
                // stamps LastOpenTime.
                device.Run("tap UIPopupGachaResult.OnConfirmButton", "wait 2", "tap ListItemGacha#1.OnGachaButton", "wait 6");
                Assert.Equal(40, Inventory.OwnedDebrisList.Sum(n => n.Count));
                Assert.True(Inventory.LastOpenTime > 0);
                Assert.Contains("~titleText: You got", device.Screen());
                device.Run("tap UIPopupGachaResult.OnConfirmButton", "wait 2");
                // After the free box, its slider shows a countdown beginning at 03:59.
                Assert.Contains(device.Screen(), line => line.StartsWith("~silderText: 03:59:"));
            }
        }

        [Fact]
        public void FiguresAreBoughtFreeAfterAnAdWithGoldAndGemsAndTheFigureShopRefreshes()
        {
            using (Device device = new Device())
            {
                device.EnterLobby();
                device.RedeemCoupon("WELCOME");
                device.RedeemCoupon("GOLDRUSH");
                device.Run("tap UIViewOutgameMain.OnShopButtonClick 0", "wait 1", "tap UIPopupShop.OnTapButtonClicked 1", "wait 1");
                // Sorting by payment type and then price must give FREE, GOLD, GEM, so offers[0]
                // is free, offers[1] costs gold and offers[2] costs gems. The loop expects list
                // items 1 to 3 to show the offers in that same order.
                List<MyFigureShopModel> offers = Inventory.MyFigureShopList.OrderBy(n => n.PaymentType).ThenBy(n => n.Price).ToList();
                Assert.Equal(new[] { PaymentMethodType.FREE, PaymentMethodType.GOLD, PaymentMethodType.GEM }, offers.Select(n => n.PaymentType));

                // Item i must show offers[i - 1]'s count in the result popup. That popup is
                // confirmed before the next tap.
                for (int i = 1; i <= 3; i++)
                {
                    device.Run("tap ListItemFigureShop#" + i + ".OnPurchaseButton", "wait 4");
                    Assert.Contains("~titleText: You got", device.Screen());
                    Assert.Contains("~characterCountText: x" + offers[i - 1].Count, device.Screen());
                    device.Run("tap UIPopupGachaResult.OnConfirmButton", "wait 2");
                }
                Assert.True(offers.All(n => n.IsSoldOut));
                // Worked: from GOLDRUSH's 5000 gold, a gold price of 300 would leave 4700. The
                // free offer costs nothing, and the gem offer is paid out of WELCOME's 100 gems.
                Assert.Equal(5000 - offers[1].Price, Inventory.GoldCount);
                Assert.Equal(100 - offers[2].Price, Inventory.GemCount);
                Assert.Equal(offers.Sum(n => n.Count), Inventory.OwnedDebrisList.Sum(n => n.Count));

                // Refreshing through the ad restocks every offer and leaves the gems untouched.
                device.Run("tap UIPopupShop.OnFigureShopRefresh", "wait 1", "tap UIPopupFigureShopRefresh.OnAdButtonClicked", "wait 1");
                Assert.True(Inventory.MyFigureShopList.All(n => !n.IsSoldOut));
                Assert.Equal(100 - offers[2].Price, Inventory.GemCount);

                // Refreshing with gems costs 20 and restarts the refresh countdown just under
                // 06:00.
                device.Run("tap UIPopupShop.OnFigureShopRefresh", "wait 1", "tap UIPopupFigureShopRefresh.OnGemButtonClicked", "wait 1");
                Assert.Equal(100 - offers[2].Price - 20, Inventory.GemCount);
                Assert.Contains(device.Screen(), line => line.StartsWith("~remainFigureRefreshTimeText: 05:59:5"));

                List<MyFigureShopModel> before = Inventory.MyFigureShopList;
                // Zeroing the next refresh time makes the shop refresh itself within the
                // two-second wait. NotSame shows the list was replaced, and the unchanged gem
                // count shows this refresh was free.
                Inventory.NextRefreshFigureShopTime = 0;
                device.Run("wait 2");
                Assert.NotSame(before, Inventory.MyFigureShopList);
                Assert.Equal(100 - offers[2].Price - 20, Inventory.GemCount);
                Assert.Contains(device.Screen(), line => line.StartsWith("~remainFigureRefreshTimeText: 05:59:5"));
            }
        }

        [Fact]
        public void CashGoodsPackagesPassesAndSubscriptionsEndCanceledUnpaidAndRestoreGrantsNothing()
        {
            using (Device device = new Device())
            {
                device.EnterLobby();
                // The inventory as JSON before any purchase. It is compared after the canceled
                // purchases to show nothing was granted.
                string inventory = Inventory.ToJson();
                // Pairs of taps: a shop tab, then a real-money item on it. The items are a gem
                // pack, a normal package, the VIP pass and a subscription.
                string[] purchases =
                {
                    "tap UIPopupShop.OnTapButtonClicked 3", "tap ListItemGem#2.OnPurchaseButton",
                    "tap UIPopupShop.OnTapButtonClicked 0", "tap ListItemNormalPackage#1.OnPurchaseButton",
                    "tap UIPopupShop.OnTapButtonClicked 0", "tap ListItemVIPPackage.OnPurchaseButton",
                    "tap UIPopupShop.OnTapButtonClicked 0", "tap ListItemSubscriptionPackage#2.OnPurchaseButton",
                };
                device.Run("tap UIViewOutgameMain.OnShopButtonClick 3", "wait 1");
                // Steps by two, so purchases[i] is the tab and purchases[i + 1] is the item. Run
                // answers the text of any failed tap, so an empty answer means both taps landed.
                for (int i = 0; i < purchases.Length; i += 2)
                {
                    string output = device.Run(purchases[i], "wait 1", purchases[i + 1], "wait 1");
                    Assert.Equal("", output);
                    Assert.Contains("~contentText: The purchase was canceled.", device.Screen());
                    device.Run("tap UIPopupAlert.OnAcceptButton", "wait 1");
                }
                // No canceled purchase may change the inventory or grant the pass.
                Assert.Equal(inventory, Inventory.ToJson());
                Assert.False(ServerNetworkManager.Instance.IsVIPPassOwned);

                // The pass's restore button stays hidden on this platform, with its label.
                Assert.DoesNotContain("~respawnButtonText: Restore purchases", device.Screen());
                // A tap on an inactive or non-interactable control makes Run answer a failure line
                // instead of acting.
                Assert.Equal("tap failed: ListItemVIPPackage.OnRestoreButton is not active or not interactable\n", device.Run("tap ListItemVIPPackage.OnRestoreButton", "wait 1"));
                Assert.Equal(inventory, Inventory.ToJson());
                // No loading canvas may be left showing, and the pass item must still show its
                // name.
                Assert.False(UIManager.Instance.IsCanvasShowing("Loading Canvas"));
                Assert.Contains("~itemNameText: Basic pass", device.Screen());
            }
        }

        [Fact]
        public void TheOfferWallOpensAndEarnsNothingWithoutAnOfferDone()
        {
            // OnContentShow is a static event, so the handler is removed in finally. Otherwise it
            // would go on recording in later tests, even when an assert here fails.
            List<string> shown = new List<string>();
            TapjoyUnity.TJPlacement.OnContentShowHandler onShow = placement => shown.Add(placement.GetName());
            TapjoyUnity.TJPlacement.OnContentShow += onShow;
            try
            {
                using (Device device = new Device())
                {
                    device.EnterLobby();
                    // The first gem item's ad button opens the offer wall. Exactly one placement,
                    // "Main Menu", must show, and with no offer done the gems stay at 0.
                    device.Run("tap UIViewOutgameMain.OnShopButtonClick 3", "wait 1", "tap ListItemGem#1.OnAdButton", "wait 5");
                    Assert.Equal(new[] { "Main Menu" }, shown);
                    Assert.True(TapjoyUnity.Tapjoy.IsConnected);
                    Assert.Equal(0, Inventory.GemCount);
                    Assert.Contains("~gemText: 0", device.Screen());
                    Assert.False(UIManager.Instance.IsCanvasShowing("Loading Canvas"));
                }
            }
            finally
            {
                TapjoyUnity.TJPlacement.OnContentShow -= onShow;
            }
        }

        /// <summary>A finished team match reported as the lobby reports it: its trophies are the ranking score.</summary>
        private static void FinishTeamMatch(Device device, int trophies)
        {
            // One soldier line with 4 kills and 2 deaths, which the ranking later shows as 2.00.
            BattleResult result = new BattleResult();
            result.CharacterStatList.Add(new StatModel { CharacterId = "character_001_soldier", KillCount = 4, DeathCount = 2, IngameBestScore = 30 });
            PlayerInfoManager.Instance.lastBattleResult = result;
            PlayerInfoManager.Instance.lastBattleGameplayMode = GameplayModeType.TEAM_DEATHMATCH;
            // This increment is reported as the ranking score, so 12 later shows as "~score: 12".
            PlayerInfoManager.Instance.lastTeamBattleTrophyIncrement = trophies;
            bool reported = false;
            // Only the success callback sets reported. The one-second wait lets the report
            // complete before it is checked.
            ServerNetworkManager.Instance.ReportGameComplete(() => reported = true, () => { });
            device.Run("wait 1");
            Assert.True(reported);
            // The result is cleared once reported, while the mode and trophy increment stay set.
            PlayerInfoManager.Instance.lastBattleResult = null;
        }

        [Fact]
        public void RankingShowsMyRankAndTheLastSeasonAndTheSeasonRewardIsClaimed()
        {
            using (Device device = new Device())
            {
                device.EnterLobby();
                // As the only ranked player, the 12 trophies put the player at rank 1 on the world
                // and region tabs. Tab 2 then has no earlier season to show.
                FinishTeamMatch(device, 12);
                device.Run("tap UIViewOutgameMain.OnRankingButtonClick", "wait 1");
                List<string> screen = device.Screen();
                Assert.Contains("~titleText: World ranking: season 1", screen);
                Assert.Contains("~rankNumber: 1", screen);
                Assert.Contains("~score: 12", screen);
                Assert.Contains("~kdaInfo: : 2.00", screen);
                device.Run("tap UIPopupRanking.OnTabButton 1", "wait 1");
                Assert.Contains("~titleText: Region ranking: season 1", device.Screen());
                Assert.Contains("~rankNumber: 1", device.Screen());
                device.Run("tap UIPopupRanking.OnTabButton 2", "wait 1");
                Assert.Contains("~contentText: This is the first season.", device.Screen());

                string seasonFile = System.IO.Path.Combine(device.Folder, "backend", "season.json");
                // Moves season 1's start back one full length plus 60 seconds. On restart the
                // season has therefore ended a minute ago, and the game shows season 1's result.
                long start = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 2419200 - 60;
                System.IO.File.WriteAllText(seasonFile, "{ \"season\": 1, \"start\": " + start + ", \"length\": 2419200 }");
                device.Start();
                device.Run("wait 3");
                screen = device.Screen();
                Assert.Contains("~myWorldRankingScoreText: #1", screen);
                Assert.Contains("~myBestRankingScoreText: 12", screen);
                int gems = Inventory.GemCount;
                // The gem items of tier 0 are what the rank-1 result grants here; only gems are
                // summed because only the gem count is checked.
                RankingRewardModel reward = ServerNetworkManager.Instance.BalanceInfo.RankingRewardList.First(n => n.RewardTier == 0);
                device.Run("tap UIPopupRankingResultPopup.OnRecevieButtonClicked", "wait 1");
                Assert.Equal(gems + reward.RewardItems.Where(n => n.ItemCode == "gem").Sum(n => n.Count), Inventory.GemCount);
                // Claiming the reward moves the player on to season 2.
                Assert.Equal(2, ServerNetworkManager.Instance.UserInfo.LastParticipatedSeason);

                // In season 2 the player has no score yet, while season 1's hall of fame and
                // last-season table list the player as Tester.
                device.Run("tap UIPopupNotice.Close", "wait 1", "tap UIViewOutgameMain.OnRankingButtonClick", "wait 1");
                screen = device.Screen();
                Assert.Contains("~titleText: World ranking: season 2", screen);
                Assert.Contains("~noMyRankingText: No ranking yet.", screen);
                device.Run("tap UIPopupRanking.OnTabButton 2", "wait 1");
                Assert.Contains("~hallOfFameTitleText: Hall of fame: season 1", device.Screen());
                Assert.Contains("~nickname: Tester", device.Screen());
                device.Run("tap UIPopupRanking.OnTabButton 0", "wait 1", "tap UIPopupRanking.OnShowLastSeasonWorldRankingTableButtonClicked", "wait 1");
                screen = device.Screen();
                Assert.Contains("~backButtonText: Back", screen);
                Assert.Contains("~rankNumber: 1", screen);
                Assert.Contains("~nickname: Tester", screen);
            }
        }

        [Fact]
        public void TheWorldRegionHallOfFameAndLastSeasonTablesListEveryStoredRow()
        {
            using (Device device = new Device())
            {
                // Five other players on the boards of seasons 1 and 2, three from the new player's region (ZZ, flag 50); season 1 ended a minute ago.
                string backend = System.IO.Path.Combine(device.Folder, "backend");
                // All files are written before EnterLobby, so the game reads them when it starts.
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(backend, "rankings"));
                long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                System.IO.File.WriteAllText(System.IO.Path.Combine(backend, "season.json"), "{ \"season\": 1, \"start\": " + (now - 2419200 - 60) + ", \"length\": 2419200 }");
                string[] names = { "Anna", "Bert", "Cleo", "Dan", "Eve" };
                List<string> rows = new List<string>();
                // Ten rows: the same five players in each season, scoring 50, 40, 30, 20 and 10
                // from Anna to Eve. The first three are ZZ with flag 50 and the rest US with flag
                // 0. player_data is JSON inside a string, hence the escaped quotes.
                for (int season = 1; season <= 2; season++)
                    for (int i = 0; i < names.Length; i++)
                        rows.Add("{\"uuid\":\"u" + i + "\",\"nickname\":\"" + names[i] + "\",\"country\":\"" + (i < 3 ? "ZZ" : "US") + "\",\"score\":" + (50 - i * 10)
                            + ",\"player_data\":\"{\\\"BestScoreCharacterID\\\":\\\"character_002_knight\\\",\\\"FlagIndex\\\":" + (i < 3 ? 50 : 0) + "}\",\"season\":" + season + ",\"time\":" + now + "}");
                System.IO.File.WriteAllText(System.IO.Path.Combine(backend, "rankings", "fps-RANK-74891A09-18E3882C.json"), "[" + string.Join(",", rows) + "]");
                device.EnterLobby();

                device.Run("tap UIViewOutgameMain.OnRankingButtonClick", "wait 1");
                // The world tab lists season 2's five in score order, with Anna, the top score,
                // appearing twice. The new player has played no match and has no row.
                Assert.Equal(new[] { "Anna", "Anna", "Bert", "Cleo", "Dan", "Eve" }, Nicknames(device));
                device.Run("tap UIPopupRanking.OnTabButton 1", "wait 1");
                // The region tab keeps only the three ZZ players.
                Assert.Equal(new[] { "Anna", "Anna", "Bert", "Cleo" }, Nicknames(device));
                device.Run("tap UIPopupRanking.OnTabButton 2", "wait 1");
                // The hall of fame lists season 1's five in score order.
                Assert.Equal(names, Nicknames(device));
                device.Run("tap UIPopupRanking.OnTabButton 0", "wait 1", "tap UIPopupRanking.lastRankingButton", "wait 1");
                // The last-season view shows the world list followed by season 1's five.
                Assert.Equal(new[] { "Anna", "Anna", "Bert", "Cleo", "Dan", "Eve" }.Concat(names), Nicknames(device));
            }
        }

        private static IEnumerable<string> Nicknames(Device device)
        {
            // Substring(11) drops the 11 characters of "~nickname: ". ToList reads the screen
            // once, so later taps do not change the result.
            return device.Screen().Where(n => n.StartsWith("~nickname: ")).Select(n => n.Substring(11)).ToList();
        }
    }
}
