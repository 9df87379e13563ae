// 功能：
// #随机行进

using UnityEngine;


/// <summary>
/// 随机漫步
/// </summary>
public class Wander2D : MonoBehaviour
{
    /// <summary>
    /// 行进速度
    /// </summary>
    public float moveSpeed = 50f;
    /// <summary>
    /// 转动角速度
    /// </summary>
    public float angleSpeed = 20f;
    /// <summary>
    /// 角度变化量最大值
    /// </summary>
    public float angleAddMax = 2f;
    /// <summary>
    /// 是否保持箭头方向朝前
    /// </summary>
    public bool forward = true;
    /// <summary>
    /// 是全屏限定，如果为 false 需设定下面限制范围大小
    /// </summary>
    public bool limitFullScreen = true;
    /// <summary>
    /// 限制漫游中心坐标
    /// </summary>
    public Vector2 limitCenter;
    /// <summary>
    /// 限制漫游范围大小（可通过 Gizmos 绿框查看更改）
    /// </summary>
    public Vector2 limitSize;
    
    /// <summary>
    /// 当前角度弧度
    /// </summary>
    private float radian;
    /// <summary>
    /// 当前角度变化量
    /// </summary>
    private float radianAdd;
    /// <summary>
    /// 2D容器
    /// </summary>
    private RectTransform rectTrans;
    /// <summary>
    /// 变换容器
    /// </summary>
    private Transform trans;
    /// <summary>
    /// Canvas 缩放尺寸
    /// </summary>
    private float canvasScale = 1;

    /// <summary>
    /// 初始化
    /// </summary>
    void Awake()
    {
        // A RectTransform selects the UI path, which moves anchoredPosition and uses canvas-space
        // limits. Without one the world position is used.
        rectTrans = GetComponent<RectTransform>();
        trans = transform;
    }

    /// <summary>
    /// 主逻辑
    /// </summary>
    void Update()
    {
        // The heading is in radians, with 0 pointing right and π/2 pointing up. The speed is in
        // units or canvas pixels per second.
        Vector2 deltaPos = new Vector2(Mathf.Cos(radian) * moveSpeed, Mathf.Sin(radian) * moveSpeed);
        if (rectTrans)
        {
            rectTrans.anchoredPosition += deltaPos * Time.deltaTime;
        }
        else
        {
            trans.position += new Vector3(deltaPos.x, deltaPos.y, 0f) * Time.deltaTime;
        }

        //设置当前角度变化量
        radianAdd += Random.Range(-angleSpeed, angleSpeed) * Time.deltaTime;
        // The turn rate is a random walk clamped to ±angleAddMax radians per second. Example: with
        // angleSpeed 20 at 60 frames per second, each frame shifts it by at most 0.33, and the
        // heading never turns faster than 2 rad/s.
        radianAdd = Mathf.Clamp(radianAdd, -angleAddMax, angleAddMax);
    
        //设置当前弧度
        radian += radianAdd * Time.deltaTime;

        if (forward)
        {
            // Converts the heading to degrees for the z rotation. Example: π/2 becomes 90, so the
            // object's right side points along its motion.
            trans.localEulerAngles = new Vector3(0, 0, radian * 180 / Mathf.PI);
        }

        Wrap();
    }

    /// <summary>
    /// 边界限定控制
    /// </summary>
    private void Wrap()
    {
        //2D 模式使用 Canvas 屏幕填满
        if (rectTrans)
        {
            Vector2 pos = rectTrans.anchoredPosition;
            if (limitFullScreen)
            {
                // The limits are ±half of BTool.ScreenSizeInCanvas around zero. Crossing one
                // points the heading straight back inward and zeroes the turn rate.
                if (pos.x < -BTool.ScreenSizeInCanvas.x * 0.5f)
                {
                    radian = 0;
                    radianAdd = 0;
                }
                if (pos.x > BTool.ScreenSizeInCanvas.x * 0.5f)
                {
                    radian = Mathf.PI;
                    radianAdd = 0;
                }
                if (pos.y < -BTool.ScreenSizeInCanvas.y * 0.5f)
                {
                    // These checks are not chained with else. When a corner is crossed the later y
                    // test wins, so the object heads straight up or down.
                    radian = Mathf.PI * 0.5f;
                    radianAdd = 0;
                }
                if (pos.y > BTool.ScreenSizeInCanvas.y * 0.5f)
                {
                    radian = -Mathf.PI * 0.5f;
                    radianAdd = 0;
                }
            }
            else
            {
                // Example: limitCenter (0,0) and limitSize (480,480) turn the object back once x
                // or y passes ±240.
                if (pos.x < limitCenter.x - limitSize.x * 0.5f)
                {
                    radian = 0;
                    radianAdd = 0;
                }
                if (pos.x > limitCenter.x + limitSize.x * 0.5f)
                {
                    radian = Mathf.PI;
                    radianAdd = 0;
                }
                if (pos.y < limitCenter.y - limitSize.y * 0.5f)
                {
                    radian = Mathf.PI * 0.5f;
                    radianAdd = 0;
                }
                if (pos.y > limitCenter.y + limitSize.y * 0.5f)
                {
                    radian = -Mathf.PI * 0.5f;
                    radianAdd = 0;
                }
            }
        }
        //3D 模式使用 摄影机屏幕填满
        else
        {
            // Only the world x and y are tested. z is dropped, so the object wanders in the XY
            // plane.
            Vector2 pos = trans.position;
            if (limitFullScreen)
            {
                // The edge points come from the main camera at the object's depth, so a
                // perspective camera gives the screen's edges on the object's plane.
                if (pos.x < ScreenWorldSides[0].x)
                {
                    radian = 0;
                    radianAdd = 0;
                }
                // Each ScreenWorldSides access builds all four edge points afresh, so the bounds
                // follow any camera movement.
                if (pos.x > ScreenWorldSides[2].x)
                {
                    radian = Mathf.PI;
                    radianAdd = 0;
                }
                if (pos.y < ScreenWorldSides[3].y)
                {
                    radian = Mathf.PI * 0.5f;
                    radianAdd = 0;
                }
                if (pos.y > ScreenWorldSides[1].y)
                {
                    radian = -Mathf.PI * 0.5f;
                    radianAdd = 0;
                }
            }
            else
            {
                // The custom rectangle is in world units here and in anchored canvas units on the
                // UI path.
                if (pos.x < limitCenter.x - limitSize.x * 0.5f)
                {
                    radian = 0;
                    radianAdd = 0;
                }
                if (pos.x > limitCenter.x + limitSize.x * 0.5f)
                {
                    radian = Mathf.PI;
                    radianAdd = 0;
                }
                if (pos.y < limitCenter.y - limitSize.y * 0.5f)
                {
                    radian = Mathf.PI * 0.5f;
                    radianAdd = 0;
                }
                if (pos.y > limitCenter.y + limitSize.y * 0.5f)
                {
                    radian = -Mathf.PI * 0.5f;
                    radianAdd = 0;
                }
            }
        }
    }

    void OnDrawGizmos()
    {
        // A zero limitSize is filled in while gizmos are drawn, with 480×480 for UI objects or 5×5
        // otherwise. This writes the serialized field itself.
        if (limitSize == Vector2.zero)
        {
            if (GetComponent<RectTransform>())
            {
                limitSize = new Vector2(480,480);
            }
            else
            {
                limitSize = new Vector2(5, 5);
            }
        }

        //绘制 Gizmos 限定边框
        if (!limitFullScreen)
        {
            if (!rectTrans)
            {
                rectTrans = GetComponent<RectTransform>();
            }
            if (rectTrans)
            {
                Gizmos.color = Color.green;
                // The centre is offset by half of BTool.ScreenSizeInCanvas and scaled by the
                // canvas scale so that the wire box is drawn in world space.
                Vector2 pos = limitCenter + new Vector2(BTool.ScreenSizeInCanvas.x * 0.5f, BTool.ScreenSizeInCanvas.y * 0.5f);
                Vector2 size = limitSize;

                // The scale is looked up only while it still equals 1, from the first Canvas
                // found. A canvas whose scale is exactly 1 is therefore looked up on every draw.
                if (canvasScale == 1)
                {
                    Canvas canvas = FindObjectOfType<Canvas>();
                    if (canvas)
                    {
                        canvasScale = canvas.transform.localScale.x;
                    }
                }

                Gizmos.DrawWireCube(pos * canvasScale, size * canvasScale);
            }
            else
            {
                Gizmos.color = Color.green;
                Vector2 pos = limitCenter;
                Vector2 size = limitSize;

                Gizmos.DrawWireCube(pos, size);
            }
        }
    }

    /// <summary>
    /// 获取屏幕边缘四个点的世界坐标
    /// </summary>
    private Vector3[] ScreenWorldSides
    {
        get
        {
            //左， 上， 右， 下
            Vector3[] corners = new Vector3[4];
            if (!Camera.main)
            {
                // Without a main camera, four zero vectors are returned.
                Debug.LogError("Must be create Camera.main");
                return corners;
            }

            // 视口深度取物体到摄影机的距离（物体在 XY 平面上漫游）
            float depth = trans.position.z - Camera.main.transform.position.z;
            // Each point is the world position of an edge midpoint: left (0, 0.5), top (0.5, 1),
            // right (1, 0.5), bottom (0.5, 0).
            corners[0] = Camera.main.ViewportToWorldPoint(new Vector3(0, 0.5f, depth));
            corners[1] = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 1, depth));
            corners[2] = Camera.main.ViewportToWorldPoint(new Vector3(1, 0.5f, depth));
            corners[3] = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0, depth));
            return corners;
        }
    }


}
