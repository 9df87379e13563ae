// Stand-in for Unity's SceneManagement: scene loads are deferred to the next frame and built by the host.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string m_Name;

        public string name { get { return m_Name; } }
    }

    public static class SceneManager
    {
        internal static string active = "";

        public static void LoadScene(string sceneName) { EngineHost.RequestScene(sceneName); }

        public static Scene GetActiveScene() { return new Scene { m_Name = active }; }
    }
}
