using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>A device for a test: a fresh data folder, the game started on it through the start,
    /// and the start's commands to drive it as a player does.</summary>
    public sealed class Device : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        private readonly StringWriter output = new StringWriter();
        private readonly Commands commands;

        public Device()
        {
            commands = new Commands(output);
            Debug.ToConsole = false;
            Start();
        }

        /// <summary>Starts the game again on the same folder, as a player reopening the app; Random then
        /// takes a fixed seed, so that a test repeats.</summary>
        public void Start()
        {
            Player.Game.Start(Folder);
            UnityEngine.Random.InitState(0);
        }

        /// <summary>Runs the command lines and answers what they printed.</summary>
        public string Run(params string[] lines)
        {
            output.GetStringBuilder().Clear();
            foreach (string line in lines)
                commands.Run(line);
            return output.ToString();
        }

        public List<string> Screen()
        {
            return Commands.Screen();
        }

        /// <summary>Signs a new player in with that button of the sign-in popup (the guest's unless named); the privacy notice is then open.</summary>
        public void SignIn(string button = "OnGuestButton")
        {
            Run("wait 1", "tap UIPopupSelectAuthMethod." + button, "wait 3");
        }

        /// <summary>A new player in the lobby: signed in (as a guest unless named), the privacy notice accepted, the
        /// nickname Tester taken, the news closed.</summary>
        public void EnterLobby(string signIn = "OnGuestButton")
        {
            SignIn(signIn);
            Run("tap UIPopupGDPR.OnCheckBoxClicked", "tap UIPopupGDPR.OnOkButtonClicked", "wait 1",
                "type UIPopupNickname.textField Tester", "tap UIPopupNickname.OnChangeButton", "wait 2", "tap UIPopupNotice.Close", "wait 1");
        }

        /// <summary>From the lobby: the battle button, the tutorial, the server, the game mode's handler,
        /// then the seconds of play.</summary>
        public void StartBattle(string modeHandler = "OnIOModeButtonClicked", int seconds = 8)
        {
            Run("tap UIViewOutgameMain.OnBattleButtonClick", "wait 1");
            for (int i = 0; i < 4; i++)
                Run("tap UIPopupTutorial.OnNextButton");
            Run("wait 1", "tap UIPopupServer.OnStartButton", "wait 1", "tap UIPopupGameMode." + modeHandler, "wait " + seconds);
        }

        /// <summary>A coupon typed into the coupon popup (WELCOME: 100 gems, GOLDRUSH: 5000 gold, JUMPER: the jumper), the answer accepted.</summary>
        public void RedeemCoupon(string code = "WELCOME")
        {
            Run("tap UIViewOutgameMain.OnOptionButtonClick", "wait 1", "tap UIPopupCoupon.Open", "wait 1", "type UIPopupCoupon.textField " + code,
                "tap UIPopupCoupon.OnAcceptButton", "wait 1", "tap UIPopupAlert.OnAcceptButton", "wait 1", "tap UIPopupOption.Close", "wait 1");
        }

        /// <summary>A new player in the lobby starts a free-for-all; answers the hero.</summary>
        public CharacterState EnterMatch()
        {
            EnterLobby();
            StartBattle();
            return Hero();
        }

        /// <summary>A new player makes the hero of that row of the hero list the main hero and starts a free-for-all; answers the hero.
        /// A coupon is redeemed first; a purchased hero is added to the inventory as a paid package's unlock adds it.</summary>
        public CharacterState EnterMatchAs(int row, string lastName, string coupon = null, string purchased = null)
        {
            EnterLobby();
            if (coupon != null)
                RedeemCoupon(coupon);
            if (purchased != null)
                ServerNetworkManager.Instance.UserInventory.PurchasedCharacterList.Add(new CharacterInstanceModel
                {
                    Id = purchased, Level = 1, characterModel = ServerNetworkManager.Instance.BalanceInfo.CharacterList.First(n => n.Id == purchased)
                });
            Run("tap UIViewOutgameMain.OnCharacterInfoButtonClick", "wait 1", "tap ListItemCharacterProfile#" + row + ".OnCharItemClicked", "wait 1",
                "tap UIPopupCharacterInfo.OnSetMainCharacterButtonClicked", "wait 1", "tap UIPopupCharacterInfo.Close", "wait 1");
            Assert.Contains("~characterLastName: " + lastName, Screen());
            StartBattle();
            return Hero();
        }

        public static CharacterState Hero()
        {
            return CharacterState.CharacterStateList.Single(n => n.characterIndex == 0);
        }

        /// <summary>The match's bots, in the order of their character index.</summary>
        public static CharacterState[] Bots()
        {
            return CharacterState.CharacterStateList.Where(n => n.characterIndex > 0).OrderBy(n => n.characterIndex).ToArray();
        }

        /// <summary>Puts the bots far off, apart from each other.</summary>
        public static void KeepBotsAway()
        {
            foreach (CharacterState bot in Bots())
                bot.transform.position = new Vector3(-20f, 0f, bot.characterIndex * 10f - 20f);
        }

        /// <summary>Plays whole seconds with the bots kept far off, so that none shoots the hero or comes near what it placed.</summary>
        public void WaitAway(int seconds)
        {
            for (int second = 0; second < seconds; second++)
            {
                KeepBotsAway();
                Run("wait 1");
            }
        }

        public void Dispose()
        {
            Engine.Reset();
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
