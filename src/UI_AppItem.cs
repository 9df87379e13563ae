using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 游戏推荐脚本
/// </summary>
public class UI_AppItem : MonoBehaviour {
    /// <summary>
    /// 跳转Url
    /// </summary>
    public string _url;

    // Use this for initialization
    void Start () {

        // The listener is added in code, so _url can be set on each item in the inspector.
        GetComponent<Button>().onClick.AddListener(OpenUrl);
    }
    /// <summary>
    /// 跳转到指定网址
    /// </summary>
    void OpenUrl()
    {
        // An empty _url leaves the click with no effect.
        if (!string.IsNullOrEmpty(_url))
        {
            Application.OpenURL(_url);
        }
    }
}
