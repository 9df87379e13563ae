/*
 * Loads a scene by name through SceneManager, replacing the scenes currently loaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 场景加载（战斗、演示场景）
/// </summary>
public class BSceneLoading : MonoBehaviour
{
    public static void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
}
