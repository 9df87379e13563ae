using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Message dialog built from a prefab that must carry this component and a RectTransform. Closing
/// runs the callback at most once, then removes the dialog.
/// </summary>
public class DialogAlert : MonoBehaviour
{
    public Transform dialog;
    public Text title;
    public Text text;
    public delegate void Delegate();
    Delegate CloseEvent;

    void OnDestroy()
    {
        CloseEvent = null;
    }
    /// <summary>
    /// Without a title the prefab keeps its own.
    /// </summary>
    static public DialogAlert Show(Object prefab, string content) {
        return Show(prefab, null, content, null);
    }
    static public DialogAlert Show(Object prefab, string title, string content) {
        return Show(prefab, title, content, null);
    }
    /// <summary>
    /// With no parent given, the first CanvasScaler found becomes the parent. Returns null when
    /// none exists.
    /// </summary>
    static public DialogAlert Show(Object prefab, string title, string content, Delegate closeEvent) {
        CanvasScaler scaler = FindObjectOfType<CanvasScaler>();
        if (!scaler)
        {
            Debug.LogError("There is no any canvas in the scene.");
            return null;
        }

        return Show(prefab, scaler.transform, title, content, 0, closeEvent);
    }
    /// <summary>
    /// A time above 0 closes the dialog by itself after that many seconds.
    /// </summary>
    static public DialogAlert Show(Object prefab, Transform parent, string title, string content, float time, Delegate closeEvent) {
        GameObject dialog = Instantiate(prefab) as GameObject;
        dialog.transform.SetParent(parent);
        dialog.transform.localPosition = Vector3.zero;
        dialog.transform.localScale = Vector3.one;
        // With stretch anchors, a zero sizeDelta makes the dialog fill its parent.
        dialog.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        DialogAlert comp = dialog.GetComponent<DialogAlert>();
        comp.SetContent(title, content, closeEvent);

        // Uses the root when no inner panel is assigned, so the pop-in scale always has a target.
        if (!comp.dialog)
        {
            comp.dialog = dialog.transform;
        }
        comp.dialog.localScale = Vector3.zero;
        BTween.Scale(comp.dialog, Vector3.one, 0.2f, BTween.EaseType.BackEaseOut);

        if (time > 0)
        {
            comp.Invoke("BtnCloseCli", time);
        }
        return comp;
    }
    void SetContent(string title, string content, Delegate closeEvent) {
        if (this.title && title != null)
        {
            this.title.text = title;
        }
        if (text)
        {
            text.text = content;
        }
        this.CloseEvent = closeEvent;
    }

    public void BtnCloseCli() {
        if (CloseEvent != null)
        {
            // Cleared before the call so that a second click or the timer cannot run it again.
            Delegate closeEvent = CloseEvent;
            CloseEvent = null;
            closeEvent();
        }
        Destroy(this.gameObject);
    }
}
