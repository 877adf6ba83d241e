using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh player for one test: its own prefs folder, a fixed seed, and a check that no script threw.</summary>
public class Play : IDisposable
{
    public readonly string Folder;
    public readonly StringWriter Output = new StringWriter();
    public readonly Commands Commands;

    public Play() : this(null) { }

    public Play(string firstScene) {
        Folder = Path.Combine(Path.GetTempPath(), "zd-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Folder);
        PlayerPrefs.FilePath = Path.Combine(Folder, "prefs.txt");
        UnityEngine.Random.InitState(7);
        Commands = new Commands(Output);
        if (firstScene != null) Scenes.Start(firstScene);
    }

    public Play Do(params string[] lines) {
        foreach (string line in lines) Commands.Execute(line);
        return this;
    }

    /// <summary>A new player's first map opens the tutorial: paged through to START, as the player does.</summary>
    public Play ReadTutorial() {
        for (int i = 0; i < 5; i++) Do("call TutorialPopup OnSliderButtonClick from \"UI Root/Popups/TutorialPopup/Next\"");
        return Do("wait 0.5");
    }

    public void NoExceptions() {
        Assert.True(PlayerLoop.Exceptions.Count == 0, string.Join("\n", PlayerLoop.Exceptions));
    }

    public void Dispose() {
        PlayerLoop.Reset();
        try { Directory.Delete(Folder, true); } catch (IOException) { }
    }
}
