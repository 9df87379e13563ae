/*
 * Wraps Vuforia's camera singleton to report the active camera direction and to swap cameras
 * through a full stop, deinit, init and start cycle.
 */
using UnityEngine;
using Vuforia;

public class ARTool
{
    public CameraDevice.CameraDirection GetCameraDirection()
    {
        return CameraDevice.Instance.GetCameraDirection();
    }

    public void SwitchCamera(bool toBack)
    {
        CameraDevice.CameraDirection direction = toBack ? CameraDevice.CameraDirection.CAMERA_DEFAULT : CameraDevice.CameraDirection.CAMERA_FRONT;

        CameraDevice.Instance.Stop();
        CameraDevice.Instance.Deinit();

        CameraDevice.Instance.Init(direction);
        CameraDevice.Instance.Start();
    }
}
