/*
 * Adds a one-time effect and found callback to the model-display listener. It also adds a lost
 * callback that runs on every loss.
 */
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using System;

public class MapTrackableListener : TrackableListener 
{ 
    /// <summary>
    /// Static, so it is shared by every instance: the effect and found callback run on the first
    /// detection of any map target, and later ones skip them until the flag is set back to false.
    /// </summary>
    internal static bool isFounded = false;
    public ParticleSystem effect;//特效
    public Text guideFrameText;//提示
    public Action _OnFoundCallback;
    public Action _OnLostCallBack;
    internal override void OnTrackingFound()
    {
        // The base logic runs first and may return early for an unactivated card; the code below
        // still runs in that case.
        base.OnTrackingFound();
        if (!isFounded)
        {
            if (effect)
            {
                effect.Play();
            }
            if (_OnFoundCallback != null)
            {
                _OnFoundCallback();
            }
            isFounded = true;
        }
    }

    internal override void OnTrackingLost()
    {
        base.OnTrackingLost();
        if (_OnLostCallBack != null)
        {
            _OnLostCallBack();
        }
    }
}
