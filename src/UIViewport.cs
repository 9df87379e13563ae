/*
 * In each LateUpdate, maps two world points through a source camera into a normalized viewport
 * rect for this camera, then sets the orthographic size from that rect's height. Both values are
 * written only when they change.
 */
using UnityEngine;

[ExecuteInEditMode()]
[RequireComponent(typeof(Camera))]
public class UIViewport : MonoBehaviour
{
    public Camera sourceCamera;
    public Vector3 topLeft;
    public Vector3 bottomRight;

    public float fullSize = 1f;

    private Camera mCam;

    void Start()
    {
        mCam = GetComponent<Camera>();

        // Falls back to Camera.main, which is null when no camera is tagged MainCamera.
        if (sourceCamera == null)
            sourceCamera = Camera.main;
    }

    void LateUpdate()
    {
        Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft);
        Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight);

        // Example: on a 1000x500 screen, tl at (100,400) and br at (600,100) give the rect (0.1,
        // 0.2, 0.5, 0.6), and with fullSize 1 the size is 0.6.
        Rect rect = new Rect(tl.x / Screen.width,
            br.y / Screen.height,
            (br.x - tl.x) / Screen.width,
            (tl.y - br.y) / Screen.height);

        float size = fullSize * rect.height;

        // Writes only when the rect or size changes, so an unchanged camera is left untouched.
        if (rect != mCam.rect)
        {
            mCam.rect = rect;
        }
        if (size != mCam.orthographicSize)
        {
            mCam.orthographicSize = size;
        }
    }
}
