/*
 * Each frame, in the editor too, fits this camera and a Screen Space - Camera canvas to the area
 * covered by a mesh renderer. Two corners of the mesh, in world space, go to the sibling
 * UIViewport, which turns them into this camera's viewport rect. The canvas is then moved to
 * PlaneDistance and scaled so that its design width spans the camera's world width there, and its
 * height is adjusted to the camera's aspect. An optional second camera copies this camera's rect,
 * shifted half the screen to the right.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode()]
[RequireComponent(typeof(UIViewport))]
public class ResetRectCanvas : MonoBehaviour
{
    public MeshRenderer meshrender;
    public Canvas canvas;
    public Camera rightCam;

    Vector3[] anchor = new Vector3[2];
    public int PlaneDistance = 5;

    void Awake()
    {
    }

    #region 确定Renderer对应的world坐标的左上角和右下角顶点
    /// <summary>
    /// 确定Renderer对应的world坐标的左上角和右下角顶点
    /// </summary>
    /// <returns>The render texture rect.</returns>
    Vector3[] GetRenderTextureRect()
    {
        // Corners are taken at local (-1,0,1) and (1,0,-1) on the transform's XZ plane, so they
        // follow the renderer's position, rotation and scale.
        Transform trans = meshrender.transform;
        //左上角
        Vector3 topLeft = trans.TransformPoint(new Vector3(-1, 0, 1));
        //右下角
        Vector3 bottomRight = trans.TransformPoint(new Vector3(1, 0, -1));
        return new Vector3[] { topLeft, bottomRight };
    }
    #endregion

    #region 设置Camera与UI Canvas的参数
    /// <summary>
    /// 根据Plane的位置顶点
    /// 来设置Camera的视图大小
    /// 实现Screen space - Camera的屏幕自适应
    /// </summary>
    /// <param name="anchors">Anchors.</param>
    void SetCanvasAnchor(Vector3[] anchors)
    {
        Vector3 topLeft = anchors[0];
        Vector3 bottomRight = anchors[1];

        GetComponent<UIViewport>().topLeft = topLeft;
        GetComponent<UIViewport>().bottomRight = bottomRight;

        Camera cam = GetComponent<Camera>();
        // Skips the rest while the camera has no pixel area, which would give a zero width below.
        if (cam.pixelWidth <= 0 || cam.pixelHeight <= 0) return;

        // 屏幕的顶点（屏幕空间坐标系）对应的世界坐标
        Vector3 cam_topLeft = cam.ScreenToWorldPoint(new Vector3(0, 0, PlaneDistance));
        // Screen y is 0 at the bottom, so sampling at 0 and at -pixelHeight gives two points one
        // screen height apart in y and one screen width apart in x.
        Vector3 cam_bottomRight = cam.ScreenToWorldPoint(new Vector3(cam.pixelWidth, -cam.pixelHeight, PlaneDistance));

        // 计算宽、高
        float new_wordScreenWidth = cam_bottomRight.x - cam_topLeft.x;
        float new_wordScreenHeight = cam_topLeft.y - cam_bottomRight.y;


        if (new_wordScreenWidth <= 0) return;

        if (canvas)
        {
            //在Screen space - Camera模式下，canvas的大小是一样的
            RectTransform canvas_rect = canvas.GetComponent<RectTransform>();
            Vector2 designResolution = canvas_rect.sizeDelta;
            if (designResolution.x <= 0) return;

            canvas.transform.localPosition = new Vector3(canvas.transform.localPosition.x, canvas.transform.localPosition.y, PlaneDistance);
            // 缩放Canvas，使屏幕的宽与设计的宽一致
            float scaling = new_wordScreenWidth / designResolution.x;
            canvas.transform.localScale = scaling * Vector3.one;
            float new_resolutionY = (new_wordScreenHeight / new_wordScreenWidth) * designResolution.x;
            canvas_rect.sizeDelta = new Vector2(designResolution.x, new_resolutionY);
        }

        //加载设备镜头，适应UI相机
        if (rightCam)
        {
            // The right camera keeps this camera's size and shape, shifted by half the viewport
            // width.
            rightCam.rect = new Rect(cam.rect.x + 0.5f, cam.rect.y, cam.rect.width, cam.rect.height);
            rightCam.orthographicSize = cam.orthographicSize;
        }
    }
    #endregion

    #region Update
    void Update()
    {
        if (meshrender)
        {
            SetCanvasAnchor(GetRenderTextureRect());
        }
    }
    #endregion

}
