// The start of the game: builds the first scene and runs the frames and the typed commands.
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args) {
        string first = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SCENE");
        Scenes.Start(first);
        Commands commands = new Commands(Console.Out);
        string line;
        while (!PlayerLoop.QuitRequested && (line = Console.In.ReadLine()) != null) {
            if (!commands.Execute(line)) break;
        }
        PlayerPrefs.Save();
        return 0;
    }
}
