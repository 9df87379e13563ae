// Tests only: the start's loop over Behind.Do, for players in child processes.
using UnityEngine;

public static class Player
{
    public static void Main()
    {
        EngineHost.SceneBuilder = Example.Scenes.Build;
        EngineHost.Boot("Entry");
        Example.Program.Run(Behind.Do);
    }
}
