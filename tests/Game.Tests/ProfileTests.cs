/*
 * Drives the out-of-game screens through taps, typed text and waits. It then checks the signed-in
 * profile, the lobby's text and stored settings. Each test opens a fresh device, signs in or
 * enters the lobby, and runs command scripts with Run. It then reads the screen's named text
 * nodes, the server's user info and PlayerPrefs. Run returns one line per failed tap, so an empty
 * string means every tap reached its button. Stored snapshots the device's files, so a test can
 * show that failed taps changed nothing.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ProfileTests
    {
        [Fact]
        public void EachSignInMethodSignsInAgainToTheSameAccount()
        {
            using (Device device = new Device())
            {
                device.EnterLobby("OnSocialButton");
                // This UniqueId must survive every later change of sign-in method.
                string player = ServerNetworkManager.Instance.UserInfo.UniqueId;
                Assert.Equal(OptionManager.LoginModeType.SOCIAL, OptionManager.Instance.LoginMode);
                Assert.Contains("~nickNameText: Tester", device.Screen());

                // Opening achievements and leaderboards must not fail a tap, hence the empty
                // output.
                string output = device.Run("tap UIViewOutgameMain.OnOptionButtonClick", "wait 1",
                    "tap UIPopupOption.OnAchievementButtonClick", "tap UIPopupOption.OnLeaderboardButtonClick");
                Assert.Equal("", output);
                Assert.Contains("~playLogoutButtonText: Google Play logout", device.Screen());

                // Logging out of Google Play must drop the local Social user and bring back the
                // sign-in popup.
                device.Run("tap UIPopupOption.OnPlayLogoutButtonClick", "wait 3");
                Assert.False(Social.localUser.authenticated);
                Assert.Contains("~titleText: Sign in", device.Screen());
                Assert.Contains("~googlePlayText: Google Play", device.Screen());

                // Signing in as a guest switches the mode to UDID yet keeps the same UniqueId.
                device.Run("tap UIPopupSelectAuthMethod.OnGuestButton", "wait 3");
                Assert.Equal(OptionManager.LoginModeType.UDID, OptionManager.Instance.LoginMode);
                Assert.Equal(player, ServerNetworkManager.Instance.UserInfo.UniqueId);

                // The sign-in method popup is reopened from the lobby so Facebook can be chosen.
                device.Run("tap UIViewOutgameMain.OnOptionButtonClick", "wait 1", "tap UIPopupSelectAuthMethod.OpenWithValues false", "wait 1");
                Assert.Contains("~facebookText: Facebook", device.Screen());
                device.Run("tap UIPopupSelectAuthMethod.OnFacebookButton", "wait 3");

                Assert.Equal(OptionManager.LoginModeType.FACEBOOK, OptionManager.Instance.LoginMode);
                Assert.Equal(player, ServerNetworkManager.Instance.UserInfo.UniqueId);
                // The Facebook id carries the fb_ prefix, and the nickname is unchanged by the
                // switch.
                Assert.StartsWith("fb_", ServerNetworkManager.Instance.UserInfo.FaceBookId);
                Assert.Contains("~nickNameText: Tester", device.Screen());
            }
        }

        [Fact]
        public void LinkingFacebookFromTheOptionsShowsTheLinkedAccount()
        {
            using (Device device = new Device())
            {
                device.EnterLobby();

                // Linking from the options alone must set the Facebook id and switch the login
                // mode, and the options text shows that id.
                device.Run("tap UIViewOutgameMain.OnOptionButtonClick", "wait 1", "tap UIPopupOption.OnFacebookButtonClick", "wait 1");

                string facebookId = ServerNetworkManager.Instance.UserInfo.FaceBookId;
                Assert.StartsWith("fb_", facebookId);
                Assert.Contains("~socialAuthInfoText: Facebook ID: " + facebookId, device.Screen());
                Assert.Equal(OptionManager.LoginModeType.FACEBOOK, OptionManager.Instance.LoginMode);
            }
        }

        [Fact]
        public void NicknameCannotBeSkippedAndMustBeTwoOrMoreLettersOrDigits()
        {
            using (Device device = new Device())
            {
                device.SignIn();
                // Ticking the box before OK accepts the privacy notice, so the nickname popup
                // comes next.
                device.Run("tap UIPopupGDPR.OnCheckBoxClicked", "tap UIPopupGDPR.OnOkButtonClicked", "wait 1");

                // Escape and Close both go through without a tap failure, yet the nickname popup
                // is still shown, so it cannot be dismissed without a name.
                Assert.Equal("", device.Run("key Escape", "wait 1", "tap UIPopupNickname.Close", "wait 1"));
                Assert.Contains("~titleText: Nickname", device.Screen());

                // "a" is one character short and "ab$" has a symbol. Each shows the 2-to-12 alert
                // and leaves the nickname empty; accepting the alert returns to the popup.
                foreach (string wrong in new[] { "a", "ab$" })
                {
                    device.Run("type UIPopupNickname.textField " + wrong, "tap UIPopupNickname.OnChangeButton", "wait 1");
                    Assert.Contains("~contentText: Names must be 2 to 12 characters.", device.Screen());
                    device.Run("tap UIPopupAlert.OnAcceptButton", "wait 1");
                    Assert.Equal("", ServerNetworkManager.Instance.UserInfo.Nickname);
                }

                // The 20-character name is cut to its first 12, "Hero 7 of th", keeping spaces and
                // the digit, and the popup closes.
                device.Run("type UIPopupNickname.textField Hero 7 of the Arenas", "tap UIPopupNickname.OnChangeButton", "wait 1");

                Assert.Equal("Hero 7 of th", ServerNetworkManager.Instance.UserInfo.Nickname);
                Assert.Contains("~nickNameText: Hero 7 of th", device.Screen());
                Assert.DoesNotContain("~titleText: Nickname", device.Screen());
            }
        }

        [Fact]
        public void TapsPressOnlyShownInteractableButtonsAndTheFreeGemButtonGivesItsGemsAfterTheAd()
        {
            using (Device device = new Device())
            {
                device.SignIn();
                string stored = Stored(device);
                // The first tap fails because no button calls that handler. The second fails
                // because OK stays non-interactable until the box is ticked. The unchanged
                // snapshot shows neither wrote anything.
                Assert.Equal("tap failed: no button calls OutgameController.OnPurchseStatReset\n"
                    + "tap failed: UIPopupGDPR.OnOkButtonClicked is not active or not interactable\n",
                    device.Run("tap OutgameController.OnPurchseStatReset", "tap UIPopupGDPR.OnOkButtonClicked", "wait 1"));
                Assert.Equal(stored, Stored(device));

                device.Run("tap UIPopupGDPR.OnCheckBoxClicked", "tap UIPopupGDPR.OnOkButtonClicked", "wait 1");
                stored = Stored(device);
                // SetPlayerName with "$" finds no button either, and again nothing stored changes.
                Assert.Equal("tap failed: no button calls OutgameController.SetPlayerName $\n", device.Run("tap OutgameController.SetPlayerName $", "wait 1"));
                Assert.Equal(stored, Stored(device));

                // After a nickname is set and the notice closed, the free gem request must leave
                // exactly 5 gems and show the reward text.
                device.Run("type UIPopupNickname.textField Hero7", "tap UIPopupNickname.OnChangeButton", "wait 1", "tap UIPopupNotice.Close", "wait 1",
                    "tap OutgameController.RequestFreeGem", "wait 1");
                Assert.Equal(5, ServerNetworkManager.Instance.UserInventory.GemCount);
                Assert.Contains("~contentText: You got Gems x5.", device.Screen());
            }
        }

        /// <summary>The device's stored files: its settings and the backend's storage.</summary>
        private static string Stored(Device device)
        {
            // Files are read in sorted path order and joined with newlines, so two snapshots are
            // equal only when every file's text matches in the same order.
            return string.Join("\n", Directory.GetFiles(device.Folder, "*", SearchOption.AllDirectories).OrderBy(n => n).Select(File.ReadAllText));
        }

        [Fact]
        public void SelectedFlagIsStoredAndShownInTheLobby()
        {
            using (Device device = new Device())
            {
                device.EnterLobby();

                // Button #6 is expected to store FlagIndex 5. The lobby's flag image must then use
                // the sprite named by that index's ISO code.
                device.Run("tap UIPopupFlagSelect.Open", "wait 1", "tap UIPopupFlagSelect#6.OnFlagButtonClick", "wait 1");

                Assert.Equal(5, ServerNetworkManager.Instance.UserInfo.FlagIndex);
                Assert.DoesNotContain("~titleText: Choose your flag", device.Screen());
                Image flag = Object.FindObjectOfType<UIViewOutgameMain>().GetComponentsInChildren<Image>().First(i => i.name == "~flagImage");
                Assert.Equal(FlagDataManager.Instance.GetISOCode(5), flag.sprite.name);
            }
        }

        [Fact]
        public void PrivacyNoticeNeedsTheCheckBoxAndTheTutorialLeadsToTheServers()
        {
            using (Device device = new Device())
            {
                device.SignIn();
                // A fresh sign-in starts at the privacy popup with consent not yet given.
                Assert.Contains("~titleText: Privacy", device.Screen());
                Assert.False(ServerNetworkManager.Instance.UserInfo.isAgreeGDPR);

                device.Run("tap UIPopupGDPR.OnCheckBoxClicked", "tap UIPopupGDPR.OnOkButtonClicked", "wait 1",
                    "type UIPopupNickname.textField Hero7", "tap UIPopupNickname.OnChangeButton", "wait 1", "tap UIPopupNotice.Close", "wait 1");
                Assert.True(ServerNetworkManager.Instance.UserInfo.isAgreeGDPR);
                Assert.DoesNotContain("~titleText: Privacy", device.Screen());

                device.Run("tap UIViewOutgameMain.OnBattleButtonClick", "wait 1");
                Assert.Contains("~countText: 1/4", device.Screen());
                // From 1/4, two Next taps and one Previous leave 2/4. Three more Next taps go to
                // 3, 4 and past the end, which completes the tutorial and opens the server popup.
                device.Run("tap UIPopupTutorial.OnNextButton", "tap UIPopupTutorial.OnNextButton", "tap UIPopupTutorial.OnPrevioustButton");
                Assert.Contains("~countText: 2/4", device.Screen());
                device.Run("tap UIPopupTutorial.OnNextButton", "tap UIPopupTutorial.OnNextButton", "tap UIPopupTutorial.OnNextButton", "wait 1");

                Assert.Equal(1, PlayerPrefs.GetInt("tutorial_complete"));
                Assert.DoesNotContain("~countText: 4/4", device.Screen());
                Assert.Contains("~titleText: Server", device.Screen());
            }
        }

        [Fact]
        public void ServerIsSelectedBeforeTheFirstBattleUnlessClosedAndInTheOptions()
        {
            using (Device device = new Device())
            {
                device.EnterLobby();
                // With the tutorial marked done, Battle goes straight to the server popup.
                PlayerPrefs.SetInt("tutorial_complete", 1);

                // Selecting server #3 and then closing keeps AUTO and sets no
                // server_selection_complete key.
                device.Run("tap UIViewOutgameMain.OnBattleButtonClick", "wait 1", "tap ListItemServer#3.OnSelectButtonClick", "wait 1", "tap UIPopupServer.Close", "wait 1");
                Assert.Equal(OptionManager.ServerModeType.AUTO, OptionManager.Instance.Server);
                Assert.False(PlayerPrefs.HasKey("server_selection_complete"));

                // Selecting again and pressing Start must store a server other than AUTO and move
                // on to the game-mode popup.
                device.Run("tap UIViewOutgameMain.OnBattleButtonClick", "wait 1", "tap ListItemServer#3.OnSelectButtonClick", "wait 1", "tap UIPopupServer.OnStartButton", "wait 1");

                OptionManager.ServerModeType chosen = OptionManager.Instance.Server;
                Assert.NotEqual(OptionManager.ServerModeType.AUTO, chosen);
                Assert.Contains("~titleText: Game mode", device.Screen());

                device.Run("tap UIPopupGameMode.Close", "wait 1", "tap UIViewOutgameMain.OnOptionButtonClick", "wait 1");
                // The dropdown shows the chosen server's localized name, looked up as "Server."
                // plus the enum name. Typing 0 into it resets the setting to AUTO, which shows as
                // Auto after reopening.
                Assert.Contains("~serverDropDownLabel: " + SmartLocalization.LanguageManager.Instance.GetTextValue("Server." + chosen), device.Screen());
                device.Run("type UIPopupOption.serverDropDown 0", "tap UIPopupOption.Close", "wait 1", "tap UIViewOutgameMain.OnOptionButtonClick", "wait 1");

                Assert.Equal(OptionManager.ServerModeType.AUTO, OptionManager.Instance.Server);
                Assert.Contains("~serverDropDownLabel: Auto", device.Screen());
            }
        }

        [Fact]
        public void SelectedHeroIsTheLobbysHeroAfterARestart()
        {
            using (Device device = new Device())
            {
                device.EnterLobby();

                // Profile #3 must show exactly one set-main button, reading Select; #2's is not
                // that button, so its tap fails.
                device.Run("tap UIViewOutgameMain.OnCharacterInfoButtonClick", "wait 1", "tap ListItemCharacterProfile#3.OnCharItemClicked", "wait 1");
                Assert.Equal(new[] { "~setMainButtonText: Select" }, device.Screen().Where(n => n.StartsWith("~setMainButtonText")));
                Assert.StartsWith("tap failed", device.Run("tap ListItemCharacterProfile#2.OnSetMainCharacterButtonClicked"));
                // The unnumbered tap presses the one shown Select button, making the knight the
                // lobby's hero.
                device.Run("tap ListItemCharacterProfile.OnSetMainCharacterButtonClicked", "wait 1", "tap UIPopupCharacterInfo.Close", "wait 1");
                Assert.Contains("~characterLastName: Knight", device.Screen());

                // After Start and 3 s, the selected hero must still be the knight, by id and on
                // screen.
                device.Start();
                device.Run("wait 3");

                Assert.Equal("character_002_knight", ServerNetworkManager.Instance.SelectedCharacter.Id);
                Assert.Contains("~characterLastName: Knight", device.Screen());
            }
        }

        [Fact]
        public void HeroLevelsUpWithTheWelcomeGoldAndNotWithout()
        {
            using (Device device = new Device())
            {
                device.EnterLobby();
                // Mail #5 holds soldier figures and mail #2 the welcome gold; levelUp opens the
                // hero info and its level-up preview.
                string soldierFigures = "tap ListItemPost#5.OnReceiveButtonClick";
                string welcomeGold = "tap ListItemPost#2.OnReceiveButtonClick";
                string[] levelUp = { "tap UIViewOutgameMain.OnCharacterInfoButtonClick", "wait 1", "tap UIPopupCharacterInfo.OnLevelUpButtonClicked", "wait 1" };

                // With figures but no gold, the preview asks for 100 gold. Confirming shows Not
                // enough gold and leaves the soldier at level 1.
                device.Run("tap UIViewOutgameMain.OnMailBoxButtonClick", "wait 1", soldierFigures, "wait 1", "tap UIPopupAlert.OnAcceptButton", "tap UIPopupMailBox.Close", "wait 1");
                device.Run(levelUp);
                Assert.Contains("~requiredGoldText: 100", device.Screen());
                device.Run("tap UIPopupLevelupPreview.OnLevelUpButtonClicked", "wait 1");
                Assert.Contains("~contentText: Not enough gold", device.Screen());
                Assert.Equal(1, ServerNetworkManager.Instance.GetCharacterLevellWithId("character_001_soldier"));

                device.Run("tap UIPopupAlert.OnCancelButton", "tap UIPopupLevelupPreview.Close", "wait 1", "tap UIPopupCharacterInfo.Close", "wait 1",
                    "tap UIViewOutgameMain.OnMailBoxButtonClick", "wait 1", welcomeGold, "wait 1", "tap UIPopupAlert.OnAcceptButton", "tap UIPopupMailBox.Close", "wait 1");
                // The welcome gold brings the purse to 3,000.
                Assert.Contains("~goldText: 3,000", device.Screen());
                device.Run(levelUp);
                device.Run("tap UIPopupLevelupPreview.OnLevelUpButtonClicked", "wait 3");

                Assert.Contains("~nextLevelText: Lv 2", device.Screen());
                device.Run("tap UIPopupLevelupResult.OnConfirmButton", "wait 3");
                // Levelling costs the 100 the preview asked for: 3,000 − 100 = 2,900. The soldier
                // reaches level 2 on screen and on the server.
                Assert.Contains("~goldText: 2,900", device.Screen());
                Assert.Contains("~characterLevel: 2", device.Screen());
                Assert.Equal(2, ServerNetworkManager.Instance.GetCharacterLevellWithId("character_001_soldier"));
                Assert.Equal(2900, ServerNetworkManager.Instance.UserInventory.GoldCount);
            }
        }
    }
}
