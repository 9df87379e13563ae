// Test host: the game's server stand-in in-process, a fresh data folder, the scenes of example/ and its input lines.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Host
{
    public static readonly int Port = int.Parse(Environment.GetEnvironmentVariable("TEST_SERVER_PORT") ?? "18028");
    static bool serverUp;

    // Boots the engine on a scene with an empty data folder (or the one given) and the server stand-in behind http_proxy.
    public static string Boot(string scene, string data = null)
    {
        if (!serverUp) { GameServer.Start(Port); serverUp = true; }
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Port);
        data = data ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        Environment.SetEnvironmentVariable("UNITY_DATA", data);
        Environment.SetEnvironmentVariable("UNITY_PLATFORM", null);
        EngineHost.SceneBuilder = Example.Scenes.Build;
        EngineHost.Boot(scene);
        EngineHost.Run(0.2f);
        return data;
    }

    // Starts the server stand-in afresh (no users, no draws).
    public static void ResetServer()
    {
        if (serverUp) GameServer.Stop();
        GameServer.Start(Port);
        serverUp = true;
    }

    public static void Do(params string[] lines)
    {
        foreach (var l in lines) { Behind.Do(l); EngineHost.Run(0.1f); }
    }

    public static bool Until(Func<bool> cond, float seconds = 10) { return EngineHost.RunUntil(cond, seconds); }

    public static string Screen() { return Example.Program.Screen(); }

    public static bool Shows(string text) { return Screen().Contains(text); }

    public static T Live<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
    }
}
