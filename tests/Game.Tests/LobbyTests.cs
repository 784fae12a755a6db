/*
 * Checks the lobby's features by tapping through them as a player would: unlocking heroes with
 * gold and gem offers, skill info, the daily quest and shortening its wait, the mailbox, coupons,
 * notices, options, and language. Most tests start from SignedIn, a new Device with a player in
 * the lobby. The daily quest test builds its Device itself so that it can seed Random first.
 * Several tests call device.Start to reopen the app on the same data folder and check what was
 * stored. The local RedeemCoupon leaves the result alert open, so each caller accepts or checks it
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LobbyTests
    {
        [Fact]
        public void HeroUnlocksWithGoldAndTheSpecialOfferAsksForGems()
        {
            using (Device device = SignedIn())
            {
                // Row 4 of the hero list is the Jumper, which costs 5000 gold; a new player has
                // less, so the level-up ends in the not-enough-gold alert.
                OpenHero(device, 4);
                Assert.Contains("~characterLastName: Jumper", device.Screen());
                Assert.Contains("~levelupGoldText: 5000", device.Screen());
                device.Run("tap UIPopupCharacterInfo.OnLevelUpButtonClicked", "wait 1");
                Assert.Contains("~contentText: Not enough gold", device.Screen());
                device.Run("tap UIPopupAlert.OnCancelButton", "wait 1", "tap UIPopupCharacterInfo.Close", "wait 1");

                // GOLDRUSH gives exactly the 5000 gold; its alert is accepted and the options
                // closed before the hero is opened again.
                RedeemCoupon(device, "GOLDRUSH");
                device.Run("tap UIPopupAlert.OnAcceptButton", "wait 1", "tap UIPopupOption.Close", "wait 1");
                OpenHero(device, 4);
                // Levelling up the locked hero with exactly 5000 gold unlocks it at level 1, and
                // the gold falls to 0.
                device.Run("tap UIPopupCharacterInfo.OnLevelUpButtonClicked", "wait 2");

                Assert.Contains("~nameText: Jumpy Jumper", device.Screen());
                InventoryModel inventory = ServerNetworkManager.Instance.UserInventory;
                Assert.Contains(inventory.PurchasedCharacterList, n => n.Id == "character_005_jumper" && n.Level == 1);
                Assert.Equal(0, inventory.GoldCount);
                device.Run("tap UIPopupUnlockCharacter.OnConfirmButton", "wait 3");
                Assert.Contains("~levelupButtonWithGoldText: Level up", device.Screen());

                // Row 1 is still in the open hero list. Its level-up opens a special offer priced
                // in gems, 500 or 1200, which a new player with no gems cannot pay, so no hero is
                // added.
                device.Run("tap ListItemCharacterProfile#1.OnCharItemClicked", "wait 1", "tap UIPopupCharacterInfo.OnLevelUpButtonClicked", "wait 1");
                List<string> screen = device.Screen();
                Assert.Contains("~normalUnlockGemCountText: 500", screen);
                Assert.Contains("~preminumUnlockGemCountText: 1200", screen);
                device.Run("tap UIPopupSpecialOffer.OnPremiumUnlockButtonClicked", "wait 1");
                Assert.Contains("~contentText: Not enough gems.", device.Screen());
                Assert.DoesNotContain(inventory.PurchasedCharacterList, n => n.Id == "character_103_coa");
            }
        }

        [Fact]
        public void SkillInfoShowsTheHerosSkillsAtItsLevel()
        {
            using (Device device = SignedIn())
            {
                // The hero info opened here shows the main hero, and its skill popup lists the
                // skills at that hero's level.
                device.Run("tap UIViewOutgameMain.OnCharacterInfoButtonClick", "wait 1", "tap UIPopupCharacterInfo.OnSkillInfoButtonClicked", "wait 1");

                List<string> screen = device.Screen();
                Assert.Contains("~titleText: Skills", screen);
                Assert.Contains("~skillName: Grenade", screen);
                Assert.Contains("~skillName: Armor", screen);
                Assert.Contains("~skillTypeText: Active", screen);
                Assert.Contains("~skillDesc: Take less damage.", screen);
            }
        }

        [Fact]
        public void DailyQuestRewardThenShortenWithGemsThenRenew()
        {
            using (Device device = new Device())
            {
                // The same first quest and the same reward each run.
                UnityEngine.Random.InitState(1);
                device.EnterLobby();
                InventoryModel inventory = ServerNetworkManager.Instance.UserInventory;
                // A finished match raises the quest's progress in the stored inventory; here it is set to the
                // goal, and the lobby shows it when the options close.
                inventory.CurrentQuest.CurrentValue = inventory.CurrentQuest.GoalValue;
                // Closing the options refreshes the lobby, so the quest button then claims the
                // finished quest's reward.
                device.Run("tap UIViewOutgameMain.OnOptionButtonClick", "wait 1", "tap UIPopupOption.Close", "wait 1",
                    "tap UIViewOutgameMain.OnQuestButtonClick", "wait 4");

                Assert.Contains("~titleText: You got", device.Screen());
                Assert.Contains(device.Screen(), n => n.StartsWith("~characterCountText: x"));
                Assert.False(inventory.IsQuestActive);
                // The seeded quest pays 255 gold and no gems, and it is no longer active once
                // claimed.
                Assert.Equal(255, inventory.GoldCount);
                Assert.Equal(0, inventory.GemCount);
                device.Run("tap UIPopupGachaResult.OnConfirmButton", "wait 2");
                Assert.Contains("~questNameText: Complete", device.Screen());

                // Shortening the wait with no gems ends in the not-enough-gems alert.
                device.Run("tap UIViewOutgameMain.OnQuestTimeShortenButtonClick", "wait 1", "tap UIPopupAlert.OnAcceptButton", "wait 1");
                Assert.Contains("~contentText: Not enough gems.", device.Screen());
                device.Run("tap UIPopupAlert.OnCancelButton", "wait 1");

                // WELCOME gives 100 gems, enough for the 20 that shortening costs.
                RedeemCoupon(device, "WELCOME");
                device.Run("tap UIPopupAlert.OnAcceptButton", "wait 1", "tap UIPopupOption.Close", "wait 1");
                double next = inventory.NextQuestReceiveTime;
                int gems = inventory.GemCount;
                device.Run("tap UIViewOutgameMain.OnQuestTimeShortenButtonClick", "wait 1");
                Assert.Contains("~contentText: Spend 20 gems to get the next quest 360 minutes sooner?", device.Screen());
                device.Run("tap UIPopupAlert.OnAcceptButton", "wait 1");
                Assert.Equal(gems - 20, inventory.GemCount);
                // 360 minutes is 21600 seconds, checked to 3 decimal places.
                Assert.Equal(next - 21600, inventory.NextQuestReceiveTime, 3);

                device.Run("tap UIViewOutgameMain.OnQuestButtonClick", "wait 1");
                // The stored time is still ahead after shortening, so tapping the quest button
                // does not start a new quest.
                Assert.False(inventory.IsQuestActive);
                // The wait for the next quest is over: the clock has moved past the stored time.
                inventory.NextQuestReceiveTime = (DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds - 10;
                device.Run("wait 1", "tap UIViewOutgameMain.OnQuestButtonClick", "wait 1");
                Assert.True(inventory.IsQuestActive);
                // A renewed quest starts at 0 progress toward its goal.
                Assert.Contains(device.Screen(), n => n == "~questProgressText: 0/" + inventory.CurrentQuest.GoalValue);
            }
        }

        [Fact]
        public void MailboxListsTheWelcomeMailAndReceivingOneGrowsTheInventory()
        {
            using (Device device = SignedIn())
            {
                device.Run("tap UIViewOutgameMain.OnMailBoxButtonClick", "wait 1");
                List<string> screen = device.Screen();
                // A new player's mailbox holds five mails, the gold gift among them.
                Assert.Equal(5, screen.Count(n => n.StartsWith("~messageTitleText: ")));
                Assert.Contains("~messageTitleText: Welcome gift / Gold x3000", screen);

                // Post #2 is the 3000-gold gift; the lobby shows the amount with a thousands
                // separator.
                device.Run("tap ListItemPost#2.OnReceiveButtonClick", "wait 1");
                Assert.Contains("~contentText: You got Gold x3000.", device.Screen());
                Assert.Contains("~goldText: 3,000", device.Screen());
                // Post #4 gives 10 soldier figures.
                device.Run("tap UIPopupAlert.OnAcceptButton", "wait 1", "tap ListItemPost#4.OnReceiveButtonClick", "wait 1");
                Assert.Equal(10, ServerNetworkManager.Instance.UserInventory.OwnedDebrisList.First(n => n.Id == "character_001_soldier").Count);

                // After reopening the app, three mails remain and the gold is still 3000, so both
                // claims were stored.
                device.Start();
                device.Run("wait 2", "tap UIViewOutgameMain.OnMailBoxButtonClick", "wait 1");
                Assert.Equal(3, device.Screen().Count(n => n.StartsWith("~messageTitleText: ")));
                Assert.Equal(3000, ServerNetworkManager.Instance.UserInventory.GoldCount);
            }
        }

        [Fact]
        public void CouponsRedeemOnceAndAWrongCodeShowsItsMessage()
        {
            using (Device device = SignedIn())
            {
                // After this failed code, the coupon popup stays open, so the next codes are typed
                // straight into it.
                RedeemCoupon(device, "NOSUCHCODE");
                Assert.Contains("~contentText: The coupon could not be used.", device.Screen());
                // A code that only starts with WELCOME is refused like an unknown one.
                device.Run("tap UIPopupAlert.OnAcceptButton", "wait 1", "type UIPopupCoupon.textField WELCOMEGEMS", "tap UIPopupCoupon.OnAcceptButton", "wait 1");
                Assert.Contains("~contentText: The coupon could not be used.", device.Screen());
                device.Run("tap UIPopupAlert.OnAcceptButton", "wait 1");

                device.Run("type UIPopupCoupon.textField WELCOME", "tap UIPopupCoupon.OnAcceptButton", "wait 1");
                Assert.Contains("~contentText: Thank you!", device.Screen());
                Assert.Contains("~gemText: 100", device.Screen());
                device.Run("tap UIPopupAlert.OnAcceptButton", "wait 1");

                // Redeeming WELCOME a second time is refused, and the gems stay at the 100 from
                // the first use.
                RedeemCoupon(device, "WELCOME");
                Assert.Contains("~contentText: The coupon could not be used.", device.Screen());
                Assert.Equal(100, ServerNetworkManager.Instance.UserInventory.GemCount);
            }
        }

        [Fact]
        public void NoticesListTheNewsAndBannersAndOpenTheirThreads()
        {
            using (Device device = SignedIn())
            {
                // Log lines are gathered here because opening a news item or a banner only logs
                // the address it would open.
                List<string> logged = new List<string>();
                Action<LogType, string> log = (type, text) => logged.Add(text);
                Debug.Logged += log;
                try
                {
                    device.Run("tap UIViewOutgameMain.OnNoticeButtonClick", "wait 1");
                    List<string> screen = device.Screen();
                    Assert.Contains("~titleText: News", screen);
                    Assert.Contains("~newsTitle: Welcome to the arena", screen);
                    Assert.Contains("~newsTitle: Season 1 has begun", screen);

                    // News item #2 and the banner each log their own thread.
                    device.Run("tap ListItemNews#2.OnNewsItemClick", "tap ListItemBanner.OnBannerItemClick", "wait 1");
                    Assert.Contains("PlayNANOO: would open https://forum.invalid/en_US/101", logged);
                    Assert.Contains("PlayNANOO: would open https://forum.invalid/en_US/102", logged);
                }
                finally
                {
                    // The handler is unhooked so that later tests do not feed this list.
                    Debug.Logged -= log;
                }
            }
        }

        [Fact]
        public void OptionsAreKeptAfterARestart()
        {
            using (Device device = SignedIn())
            {
                // Each setting is changed from its default on its tab. The vertical aim slider is
                // moved and then reset, to check that the reset wins.
                device.Run("tap UIViewOutgameMain.OnOptionButtonClick", "wait 1", "tap UIPopupOption.pushNotificationToggle",
                    "tap UITab.OnTabButton 1", "type UIPopupOption.soundFXSilder 0.3", "type UIPopupOption.bgmSlider 0.2", "tap UIPopupOption.vibrationToggle",
                    "tap UITab.OnTabButton 2", "tap UIPopupOption.performanceMonitorToggle", "type UIPopupOption.graphicFXDropDown 1",
                    "type UIPopupOption.frameRateDropDown 1", "type UIPopupOption.resolutionDropDown 4",
                    "tap UITab.OnTabButton 3", "type UIPopupOption.horizontalAimSpeedSlider 8", "type UIPopupOption.verticalAimSpeedSlider 3",
                    "tap UIPopupOption.joystickSettingToggle", "tap UIPopupOption.OnVerticalAimSpeedResetButtonClick", "wait 1");

                // The app is reopened on the same folder, so every check below reads stored
                // options.
                device.Start();
                device.Run("wait 2");

                OptionManager options = OptionManager.Instance;
                Assert.True(options.IsPushOff);
                Assert.Equal(0.3f, options.SoundVolume, 3);
                Assert.Equal(0.2f, options.BGMVolume, 3);
                Assert.False(options.IsVibrationOn);
                Assert.True(options.IsPerformanceMonitorOn);
                // Drop-down index 1 gives LOW effects and 30 frames per second; resolution index 4
                // gives 320 DPI.
                Assert.Equal(OptionManager.PostEffectQualityType.LOW, options.PostEffectQualityMode);
                Assert.Equal(30, options.TargetFrameRate);
                Assert.Equal(320f, options.TargetDPI);
                // Horizontal slider 8 reads back as 0.8. Vertical 3 was undone by the reset,
                // leaving 0.5.
                Assert.Equal(0.8f, options.HorizontalAimSpeed, 3);
                Assert.Equal(0.5f, options.VerticalAimSpeed, 3);
                Assert.True(options.IsJoystickLocked);
                device.Run("tap UIViewOutgameMain.OnOptionButtonClick", "wait 1", "tap UITab.OnTabButton 2");
                Assert.Contains("~frameRateDropDownLabel: 30f", device.Screen());
                Assert.Contains("~resolutionDropDownLabel: 320 DPI", device.Screen());
            }
        }

        [Fact]
        public void OptionsChangeTheLanguageAndOpenTheLinksAndCredits()
        {
            using (Device device = SignedIn())
            {
                List<string> logged = new List<string>();
                Action<LogType, string> log = (type, text) => logged.Add(text);
                Debug.Logged += log;
                try
                {
                    // Copying the ID puts the player's unique ID on the clipboard and shows an
                    // alert.
                    device.Run("tap UIViewOutgameMain.OnOptionButtonClick", "wait 1", "tap UIPopupOption.OnIDCoplyButtonClick", "wait 1");
                    Assert.Contains("~contentText: Your ID was copied.", device.Screen());
                    Assert.Equal(ServerNetworkManager.Instance.UserInfo.UniqueId, UniClipboard.GetText());
                    // Each link button only logs what it would open.
                    device.Run("tap UIPopupAlert.OnAcceptButton", "wait 1", "tap UIPopupOption.OnNanooOpenHelpButtonClick", "tap UIPopupOption.OnMoreGamesButtonClick",
                        "tap UIPopupOption.OnRateUsButtonClick", "tap PageOpen.OpenTerms", "tap PageOpen.OpenPrivacy", "tap UIPopupCredit.Open", "wait 1");
                    Assert.Contains("~titleText: Credits", device.Screen());
                    Assert.Contains(logged, n => n.StartsWith("PlayNANOO: would open https://help.invalid/faq"));
                    // Besides the help page's own log line, the other four links (more games, rate
                    // us, terms and privacy) are logged through OpenURL.
                    Assert.Equal(4, logged.Count(n => n.StartsWith("OpenURL: ")));

                    // Language drop-down index 8 is Japanese. Accepting the alert switches the
                    // texts, and the choice survives a restart.
                    device.Run("tap UIPopupCredit.Close", "wait 1", "type UIPopupOption.langugateDropDown 8", "wait 1", "tap UIPopupAlert.OnAcceptButton", "wait 3");
                    Assert.Contains("~heroInfoButtonText: ヒーロー", device.Screen());
                    Assert.Equal(OptionManager.LanguageModeType.ja, OptionManager.Instance.Language);

                    device.Start();
                    device.Run("wait 2");
                    Assert.Contains("~heroInfoButtonText: ヒーロー", device.Screen());
                }
                finally
                {
                    Debug.Logged -= log;
                    // The language is set back to English so that later tests, which look for
                    // English texts, find them.
                    SmartLocalization.LanguageManager.Instance.ChangeLanguage("en");
                }
            }
        }

        /// <summary>A new player signed in as a guest, with the privacy notice accepted, a nickname and the news closed.</summary>
        private static Device SignedIn()
        {
            // The constructor starts the game, and EnterLobby takes the player through sign-in,
            // the privacy notice, the nickname and the news.
            Device device = new Device();
            device.EnterLobby();
            return device;
        }

        private static void OpenHero(Device device, int listIndex)
        {
            // The listIndex is the hero list row, as ListItemCharacterProfile#n.
            device.Run("tap UIViewOutgameMain.OnCharacterInfoButtonClick", "wait 1", "tap ListItemCharacterProfile#" + listIndex + ".OnCharItemClicked", "wait 1");
        }

        /// <summary>Options, the coupon button, the code and Redeem; the answer's alert stays open.</summary>
        private static void RedeemCoupon(Device device, string code)
        {
            // This stops after the coupon's Accept and a 1 s wait, with the answer still on
            // screen.
            device.Run("tap UIViewOutgameMain.OnOptionButtonClick", "wait 1", "tap UIPopupCoupon.Open", "wait 1",
                "type UIPopupCoupon.textField " + code, "tap UIPopupCoupon.OnAcceptButton", "wait 1");
        }
    }
}
