/*
 * Removes its own game object when the close button handler runs.
 */
using UnityEngine;

/// <summary>
/// 游戏推荐脚本
/// </summary>
public class UI_APPSkip : MonoBehaviour {

    public void Btn_Close()
    {
        Destroy(this.gameObject);
    }
}
