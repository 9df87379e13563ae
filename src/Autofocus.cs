/*
 * Keeps the Vuforia camera in continuous autofocus, which is set when Vuforia starts and again on
 * resume. Each left-button release with no selected UI object switches to triggered autofocus for
 * two seconds, then back to continuous.
 */
using System.Collections;
using UnityEngine;
using Vuforia;
using UnityEngine.EventSystems;

public class Autofocus : MonoBehaviour
{
    void Start()
    {
        VuforiaBehaviour.Instance.RegisterVuforiaStartedCallback(OnVuforiaStarted);
        VuforiaBehaviour.Instance.RegisterOnPauseCallback(OnPaused);
    }

    void OnDestroy()
    {
        // 销毁时注销回调，Vuforia 不再回调这个组件
        if (VuforiaBehaviour.Instance)
        {
            VuforiaBehaviour.Instance.UnregisterVuforiaStartedCallback(OnVuforiaStarted);
            VuforiaBehaviour.Instance.UnregisterOnPauseCallback(OnPaused);
        }
    }

    void Update()
    {
        // Autofocus while clicking

        if (Input.GetMouseButtonUp(0))
        {
            // When the EventSystem has a selected object, the release counts as a UI press and
            // does not refocus.
            bool over = EventSystem.current.currentSelectedGameObject != null;

            if (!over)
                StartCoroutine(TriggerAutofocus());
        }
    }

    void OnVuforiaStarted()
    {
        CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
    }

    void OnPaused(bool paused)
    {
        if (!paused) // resumed
        {
            CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
        }
    }

    IEnumerator TriggerAutofocus()
    {
        // Trigger focus
        CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO);

        // Each tap runs its own coroutine, so an earlier tap's coroutine can restore continuous
        // mode before a later tap's two seconds are up.
        yield return new WaitForSeconds(2);

        CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
    }
}
