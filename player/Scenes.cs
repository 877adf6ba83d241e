// The scene table: each scene's root objects and the prefabs the scripts load by path.
using System;
using UnityEngine;

public static partial class Scenes
{
    public const string Splash = "Splash";
    public const string Preloader = "MainScene";

    /// <summary>A fresh player with every scene and prefab registered, started at the given scene
    /// (by default the one after the splash).</summary>
    public static void Start(string first) {
        PlayerLoop.Reset();
        PlayerLoop.RegisterScene(Splash, BuildSplash);
        PlayerLoop.RegisterScene(Preloader, BuildPreloader);
        RegisterMap();
        RegisterGame();
        PlayerLoop.StartScene(string.IsNullOrEmpty(first) ? Preloader : first);
    }

    static void BuildSplash() {
        Camera("Main Camera");
        new GameObject("RBScreen").AddComponent<RBScreen>();
    }

    static void BuildPreloader() {
        Camera("Main Camera");
        GameObject root = new GameObject("UI Root");
        Child(root, "Preloader").AddComponent<Preloader>();
        Child(root, "GPGSAuthenticate").AddComponent<GPGSAuthenticate>();
    }

    static Camera Camera(string name) {
        GameObject go = new GameObject(name);
        go.tag = "MainCamera";
        return go.AddComponent<Camera>();
    }

    /// <summary>A new child object under a parent.</summary>
    public static GameObject Child(GameObject parent, string name) {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    public static T Child<T>(GameObject parent, string name) where T : Component {
        return Child(parent, name).AddComponent<T>();
    }

    static partial void RegisterMapScene();
    static partial void RegisterGameScene();
    static void RegisterMap() { RegisterMapScene(); }
    static void RegisterGame() { RegisterGameScene(); }
}
