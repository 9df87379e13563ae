/*
 * Singleton scene switcher. It records the requested scene and then loads it by name. The battle
 * and Show scenes go through BSceneLoading. Entry, Lobby, Room and Activate load directly through
 * Unity's SceneManager.
 */
using UnityEngine.SceneManagement;

namespace Scene
{
    public class SceneManager
    {
        private static SceneManager instance;

        private SceneManager() { }

        /// <summary>
        /// 当前场景
        /// </summary>
        internal SceneEnum currSceneEnum { get; private set; }

        internal static SceneManager Instance
        {
            get
            {
                // Created on first access and reused for every later call.
                return instance ?? (instance = new SceneManager());
            }
        }

        internal void LoadScene(SceneEnum sceneEnum)
        {
            // Recorded before loading starts, so currSceneEnum already names the target while
            // loading is still running.
            currSceneEnum = sceneEnum;

            switch (currSceneEnum)
            {
                case SceneEnum.Entry:
                    {
                        // The scene name strings must match the scene names in the build settings.
                        UnityEngine.SceneManagement.SceneManager.LoadScene("Entry");
                    }
                    break;
                case SceneEnum.Lobby:
                    {
                        UnityEngine.SceneManagement.SceneManager.LoadScene("Lobby");
                    }
                    break;
                case SceneEnum.Room:
                    {
                        UnityEngine.SceneManagement.SceneManager.LoadScene("Room");
                    }
                    break;
                case SceneEnum.BattleOnline_AR:
                    {
                        // Battle and Show scenes are loaded through BSceneLoading rather than
                        // directly.
                        BSceneLoading.LoadScene("BattleOnline_AR");
                    }
                    break;
                case SceneEnum.BattleOnline_MR:
                    {
                        BSceneLoading.LoadScene("BattleOnline_MR");
                    }
                    break;
                case SceneEnum.BattleOffline:
                    {
                        BSceneLoading.LoadScene("BattleOffline");
                    }
                    break;
                case SceneEnum.Activate:
                    {
                        UnityEngine.SceneManagement.SceneManager.LoadScene("Activate");
                    }
                    break;
                case SceneEnum.Show :
                    {
                        BSceneLoading.LoadScene("Show");
                    }
                    break;

            }

        }

        /// <summary>
        /// Each value has a case in LoadScene, so a new value also needs a case there, or only
        /// currSceneEnum changes.
        /// </summary>
        public enum SceneEnum
        {
            Entry,
            Lobby,
            Room,
            BattleOnline_AR,//AR下的规则场景，主机用
            BattleOnline_MR,//MR下的规则场景，主机用
            BattleOffline,
            Activate,
            /// <summary>
            /// 演示用场景
            /// </summary>
            Show,
        }
    }
}
