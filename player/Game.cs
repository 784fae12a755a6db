using System.IO;
using UnityEngine;

namespace Player
{
    /// <summary>What the Unity player does before the first command: builders, the first scene, a second of frames.</summary>
    public static class Game
    {
        public static void Start(string dataFolder)
        {
            Engine.Reset();
            Engine.DataPath = dataFolder;
            Directory.CreateDirectory(dataFolder);
            Scenes.Register();
            Engine.LoadSceneNow("Outgame");
            Engine.Run(1f);
        }
    }
}
