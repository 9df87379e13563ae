/*
 * Builds a stacked stereo view for portrait use. Entering eyewear adds two cloned cameras, offset
 * 0.03 up and down, each drawing half the screen over black. The original camera drops to depth
 * -5, so the clones at depth 1 draw over it. Exiting destroys the clones and restores depth 1.
 */
using UnityEngine;

public class EyewearSwitcherPortraint : MonoBehaviour
{
    Camera _camera;
    Camera cameraTop;
    Camera cameraBottom;

    internal bool isEyewearMode;

    void Awake()
    {
        _camera = GetComponentInChildren<Camera>();
    }

    public void SwitchToEyewear()
    {
        if (!cameraTop)
            CloneCamera(ref cameraTop, true);

        if (!cameraBottom)
            CloneCamera(ref cameraBottom, false);

        _camera.depth = -5;

        isEyewearMode = true;
    }

    void CloneCamera(ref Camera cam, bool isTop)
    {
        GameObject cameraObj = new GameObject(isTop ? "CameraUp" : "CameraBottom");

        cameraObj.transform.SetParent(_camera.transform.parent);

        cam = cameraObj.AddComponent<Camera>();

        if (isTop)
        {
            cam.transform.localPosition = new Vector3(0, 0.03f, 0);
            // Unity viewport rects start at the bottom, so y 0 with height 0.5 is the lower half
            // and y 0.5 the upper half.
            cam.rect = new Rect(0, 0, 1, 0.5f);
        }
        else
        {
            cam.transform.localPosition = new Vector3(0, -0.03f, 0);
            cam.rect = new Rect(0, 0.5f, 1, 0.5f);
        }

        cam.backgroundColor = Color.black;
        cam.clearFlags = CameraClearFlags.SolidColor;

        cam.cullingMask = _camera.cullingMask;
        cam.fieldOfView = _camera.fieldOfView;
        cam.nearClipPlane = _camera.nearClipPlane;
        cam.farClipPlane = _camera.farClipPlane;

        cam.depth = 1;
    }

    public void ExitEyewear()
    {
        if (cameraTop)
            Destroy(cameraTop.gameObject);

        if (cameraBottom)
            Destroy(cameraBottom.gameObject);

        _camera.depth = 1;

        isEyewearMode = false;
    }
}
