// Stand-in for Unity's Application and RuntimePlatform: platform and data folder from UNITY_PLATFORM / UNITY_DATA.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11
    }

    public static class Application
    {
        public static RuntimePlatform platform
        {
            get
            {
                RuntimePlatform p;
                var s = Environment.GetEnvironmentVariable("UNITY_PLATFORM");
                // The platform comes from the UNITY_PLATFORM variable, else WindowsPlayer, in this
                // stub; Unity reports the device it actually runs on.
                return !string.IsNullOrEmpty(s) && Enum.TryParse(s, true, out p) ? p : RuntimePlatform.WindowsPlayer;
            }
        }

        public static bool isEditor { get { return false; } }

        public static bool isPlaying { get { return true; } }

        public static bool runInBackground { get; set; }

        public static string persistentDataPath
        {
            get
            {
                var s = Environment.GetEnvironmentVariable("UNITY_DATA");
                var dir = Path.GetFullPath(string.IsNullOrEmpty(s) ? "UnityData" : s);
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static void OpenURL(string url)
        {
            EngineHost.OpenedURLs.Add(url);
            Debug.Log("OpenURL " + url);
        }

        public static void Quit() { EngineHost.QuitRequested = true; }
    }
}
