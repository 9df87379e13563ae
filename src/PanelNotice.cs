/*
 * Holds the notice image and destroys the whole notice panel when its close handler runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelNotice : MonoBehaviour
{
    public Image noticeImage;

    public void CloseBtn()
    {
        Destroy(gameObject);
    }
}
