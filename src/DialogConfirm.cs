/*
 * Shows a yes/no dialog: a static Show builds it from a prefab under a given parent, or under a
 * canvas scaler found in the scene, stores the caller's confirm and cancel callbacks, and pops it
 * in with a scale tween. When the tween ends it can freeze the game by setting the time scale to
 * zero. The button that is pressed runs its callback, restores the saved time scale and destroys
 * the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogConfirm : MonoBehaviour
{
    public Transform dialog;
    public Text text;
    public delegate void Delegate();
    Delegate ConfirmEvent;
    Delegate CancelEvent;

    void OnDestroy()
    {
        ConfirmEvent = null;
        CancelEvent = null;
    }
    static public DialogConfirm Show(Object prefab, string content, Delegate confirmEvent) {
        return Show(prefab, content, false, confirmEvent, null);
    }
    static public DialogConfirm Show(Object prefab, string content, Delegate confirmEvent, Delegate cancelEvent) {
        return Show(prefab, content, false, confirmEvent, cancelEvent);
    }
    static public DialogConfirm Show(Object prefab, string content, bool timePause, Delegate confirmEvent) {
        return Show(prefab, content, timePause, confirmEvent, null);
    }
    static public DialogConfirm Show(Object prefab, string content, bool timePause, Delegate confirmEvent, Delegate cancelEvent) {
        // Overloads without a parent attach the dialog to the transform of whichever CanvasScaler
        // FindObjectOfType returns; with none in the scene, nothing is created and null is
        // returned.
        CanvasScaler scaler = FindObjectOfType<CanvasScaler>();
        if (!scaler)
        {
            Debug.LogError("There is no any canvas in the scene.");
            return null;
        }

        return Show(prefab, scaler.transform, content, timePause, confirmEvent, cancelEvent);
    }
    static public DialogConfirm Show(Object prefab, Transform parent, string content, Delegate confirmEvent) {
        return Show(prefab, parent, content, false, confirmEvent, null);
    }
    static public DialogConfirm Show(Object prefab, Transform parent, string content, Delegate confirmEvent, Delegate cancelEvent) {
        return Show(prefab, parent, content, false, confirmEvent, cancelEvent);
    }
    static public DialogConfirm Show(Object prefab, Transform parent, string content, bool timePause, Delegate confirmEvent) {
        return Show(prefab, parent, content, timePause, confirmEvent, null);
    }
    static public DialogConfirm Show(Object prefab, Transform parent, string content, bool timePause, Delegate confirmEvent, Delegate cancelEvent) {
        // The prefab must be a GameObject carrying a DialogConfirm and a RectTransform; a zero
        // sizeDelta makes the dialog's rect exactly span its anchors within the parent.
        GameObject dialog = Instantiate(prefab) as GameObject;
        dialog.transform.SetParent(parent);
        dialog.transform.localPosition = Vector3.zero;
        dialog.transform.localScale = Vector3.one;
        dialog.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        dialog.GetComponent<DialogConfirm>().SetContent(content, confirmEvent, cancelEvent);

        DialogConfirm comp = dialog.GetComponent<DialogConfirm>();
        // Each dialog keeps its own pause flag, so a later Show does not change it.
        comp.canPauseTime = timePause;
        // The dialog field names the part that pops in; when it is unassigned, the whole instance
        // is scaled instead.
        if (!comp.dialog)
        {
            comp.dialog = dialog.transform;
        }
        comp.dialog.localScale = Vector3.zero;
        // Starting from zero scale, the 0.2 second BackEaseOut tween overshoots slightly before
        // settling at one, and its end callback ScaleEnd is where time may be paused.
        BTween.Scale(comp.dialog, Vector3.one, 0.2f, BTween.EaseType.BackEaseOut, comp.ScaleEnd);
        return comp;
    }
    bool canPauseTime = false;
    bool timePaused = false;
    float timeScale;
    /// <summary>
    /// Saves the current time scale before zeroing it, so Destroy can put back exactly that value;
    /// timePaused records that this dialog did the pausing.
    /// </summary>
    void ScaleEnd() {
        if (canPauseTime)
        {
            timeScale = Time.timeScale; 
            Time.timeScale = 0f;
            timePaused = true;
        }
    }
    void SetContent(string content, Delegate confirmEvent, Delegate cancelEvent) {
        if (text)
        {
            text.text = content;
        }
        this.ConfirmEvent = confirmEvent;
        this.CancelEvent = cancelEvent;
    }
    
    /// <summary>
    /// The callback is cleared after it runs, so a second press before the object is gone does not
    /// fire it again; then time is restored and the dialog removes itself.
    /// </summary>
    public void BtnYesCli() {
        if (ConfirmEvent != null)
        {
            ConfirmEvent();
            ConfirmEvent = null;
        }
        Destroy();
    }
    public void BtnNoCli() {
        if (CancelEvent != null)
        {
            CancelEvent();
            CancelEvent = null;
        }
        Destroy();
    }
    void Destroy() {
        if (timePaused)
        {
            Time.timeScale = timeScale;
        }
        // Answered during the pop-in: the tween's end no longer pauses time.
        canPauseTime = false;
        Destroy(this.gameObject);
    }
}
