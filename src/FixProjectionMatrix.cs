using System;
using UnityEngine;
using Vuforia;

public class FixProjectionMatrix : MonoBehaviour, IVideoBackgroundEventHandler
{
    Camera[] mCameras;

    void Start()
    {
        mCameras = VuforiaBehaviour.Instance.GetComponentsInChildren<Camera>();
    }

    /// <summary>
    /// Applies to every camera under the Vuforia behaviour, collected once in Start.
    /// </summary>
    public void OnVideoBackgroundConfigChanged()
    {
        foreach (var cam in mCameras)
        {
            var projectionMatrix = cam.projectionMatrix;

            // Apply correction to all elements close to 0.
            // We may have missed elements that will be corrected in next frame
            for (int i = 0; i < 16; i++)
            {
                // Elements with magnitude below 1e-6 become exactly zero. Larger values are kept.
                if (Math.Abs(projectionMatrix[i]) < 0.000001)
                    projectionMatrix[i] = 0f;
            }

            cam.projectionMatrix = projectionMatrix;
        }
    }
}
