// Tests only: the start's loop over Behind.Do, for players in child processes.
using System;
using UnityEngine;

public static class Player
{
    public static void Main()
    {
        EngineHost.SceneBuilder = Example.Scenes.Build;
        EngineHost.Boot("Entry");
        EngineHost.Run(0.5f);
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            try { Behind.Do(line.Trim()); }
            catch (Exception e) { Console.WriteLine("! " + e.Message); }
            float end = Time.time + 0.2f;
            EngineHost.RunUntil(() => Time.time >= end || EngineHost.QuitRequested, 600);
        }
    }
}
