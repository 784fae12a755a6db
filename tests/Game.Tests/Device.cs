using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;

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

        /// <summary>Signs a new player in as a guest; the privacy notice is then open.</summary>
        public void SignInAsGuest()
        {
            Run("wait 1", "tap UIPopupSelectAuthMethod.OnGuestButton", "wait 3");
        }

        /// <summary>A new player in the lobby: signed in as a guest, the privacy notice accepted, the
        /// nickname Tester taken.</summary>
        public void EnterLobby()
        {
            SignInAsGuest();
            Run("tap UIPopupGDPR.OnCheckBoxClicked", "tap UIPopupGDPR.OnOkButtonClicked", "wait 1",
                "type UIPopupNickname.textField Tester", "tap UIPopupNickname.OnChangeButton", "wait 2");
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
