// The start: it does the Unity player's part. It registers the scene and prefab builders, loads the
// Outgame scene, runs frames at a fixed step and reads a player's commands from standard input.
using System;
using System.IO;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = null;
            for (int i = 0; i < args.Length; i++)
                if (args[i] == "--data" && i + 1 < args.Length)
                    data = args[++i];
            if (data == null)
            {
                Console.Error.WriteLine("usage: dotnet run --project player -- --data DIR");
                return 2;
            }
            Game.Start(Path.GetFullPath(data));
            Commands commands = new Commands(Console.Out);
            string line;
            while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (!commands.Run(line))
                    break;
            }
            return 0;
        }
    }
}
