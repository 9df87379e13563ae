// 功能：
// #实现了 双点触控 旋转、平移、缩放 物体

using UnityEngine;

/// <summary>
/// 双指旋转、平移、缩放
/// </summary>
public class TouchScaleByTwoFingers : MonoBehaviour
{
    /// <summary>
    /// 是否启用编辑器模拟多点触摸
    /// </summary>
    public bool testInEditor;
    /// <summary>
    /// 是否允许旋转
    /// </summary>
    public bool canRotate = true;
    
    /// <summary>
    /// 是否允许移动
    /// </summary>
    public bool canMove = true;
    /// <summary>
    /// 移动速度
    /// </summary>
    public float moveSpeed = 1f;
    /// <summary>
    /// 方向左极限
    /// </summary>
    public float moveLimitL = -500;
    /// <summary>
    /// 方向右极限
    /// </summary>
    public float moveLimitR = 500;
    /// <summary>
    /// 方向上极限
    /// </summary>
    public float moveLimitT = 500;
    /// <summary>
    /// 方向下极限
    /// </summary>
    public float moveLimitB = -500;
    
    /// <summary>
    /// 缩放速度
    /// </summary>
    public float scaleSpeed = 1f;
    /// <summary>
    /// 缩小下限
    /// </summary>
    public float scaleMin = 0.2f;
    /// <summary>
    /// 缩放上限
    /// </summary>
    public float scaleMax = 3f;

    /// <summary>
    /// UI 2D容器
    /// </summary>
    private RectTransform rectTrans;
    /// <summary>
    /// 变换组件
    /// </summary>
    private Transform trans;

    /// <summary>
    /// 上一时期位置
    /// </summary>
    private Vector3 previousPosRecord;
    /// <summary>
    /// 上一时期的距离
    /// </summary>
    private float previousDis;
    /// <summary>
    /// 上一时期的角度
    /// </summary>
    private float previousAngle;

    /// <summary>
    /// 第一个点
    /// </summary>
    private Vector3 firstPoint;
    /// <summary>
    /// 第二个点
    /// </summary>
    private Vector3 secondPoint;

    /// <summary>
    /// 初始化
    /// </summary>
    void Awake()
    {
        // This is null on non-UI objects. The move step then writes localPosition instead of
        // anchoredPosition.
        rectTrans = GetComponent<RectTransform>();
        trans = transform;
    }

    /// <summary>
    /// 禁用时
    /// </summary>
    void OnDisable()
    {
        // While editor simulation is on, disabling the object clears both marked points and all
        // baselines. Re-enabling therefore starts with no pivot.
        if (Application.isEditor && testInEditor)
        {
            OnePointUp();
            firstPoint = Vector3.zero;
            secondPoint = Vector3.zero;
        }
    }

    /// <summary>
    /// 主逻辑
    /// </summary>
	void Update()
    {
        // Editor simulation: the first left click fixes a pivot point, then holding the left
        // button moves a second point under the mouse. A right click clears everything.
        if (Application.isEditor)
        {
            if (testInEditor)
            {
                if (Input.GetMouseButtonDown(1))
                {
                    // Vector3.zero serves as "no point marked" for both points, so clearing both
                    // makes the next left click pick a new pivot.
                    OnePointUp();
                    firstPoint = Vector3.zero;
                    secondPoint = Vector3.zero;
                }

                //记录第一个点
                if (firstPoint == Vector3.zero && secondPoint == Vector3.zero)
                {
                    if (Input.GetMouseButtonDown(0))
                    {
                        // This click only marks the pivot. No scale, rotation or movement happens
                        // yet.
                        firstPoint = Input.mousePosition;
                    }
                }
                //记录第二个点，并计算
                else
                {
                    if (Input.GetMouseButton(0))
                    {
                        // GetMouseButton is already true on the press frame, so the pivot and the
                        // mouse form the pair from the first held frame onward.
                        secondPoint = Input.mousePosition;
                        TwoPointUpdate(firstPoint, secondPoint, false);
                    }
                    else if (Input.GetMouseButtonUp(0))
                    {
                        // On the release frame GetMouseButton is false, so this branch runs with
                        // the secondPoint kept from the previous frame. It passes true so that the
                        // stored distance and angle are cleared.
                        TwoPointUpdate(firstPoint, secondPoint, true);
                        OnePointUp();
                        // firstPoint is kept, so the next press pivots around the same point until
                        // a right click clears it.
                        secondPoint = Vector3.zero;
                    }
                }
            }
        }
        else
        {
            //单点释放触摸操作
            if (Input.touchCount == 1)
            {
                // A single finger lifting clears all three baselines. The next two-finger gesture
                // then starts by recording instead of applying a jump.
                if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    // The last finger lifting clears the baselines too.
                    OnePointUp();
                }
            }
            //双点触控操作
            else if (Input.touchCount >= 2)
            {
                // Either touch of the pair ending clears the baselines, so the next two-finger
                // gesture does not start from the old distance, angle and position.
                TwoPointUpdate(Input.GetTouch(0).position, Input.GetTouch(1).position, (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(1).phase == TouchPhase.Ended));
            }
        }
        
    }

    /// <summary>
    /// 绘制位置显示
    /// </summary>
    void OnGUI()
    {

        // Screen coordinates start at the bottom while GUI coordinates start at the top, so y is
        // flipped. The box is centred by offsetting 10 of its 20 pixels.
        if (firstPoint != Vector3.zero)
        {
            GUI.Box(new Rect(firstPoint.x - 10, Screen.height - firstPoint.y - 10, 20, 20), string.Empty);
        }

        if (secondPoint != Vector3.zero)
        {
            GUI.Box(new Rect(secondPoint.x - 10, Screen.height - secondPoint.y - 10, 20, 20), string.Empty);
        }
    }

    /// <summary>
    /// 单点释放事件
    /// </summary>
    private void OnePointUp()
    {
        // A zero in each of these means "no baseline". The next TwoPointUpdate only records values
        // instead of applying a change.
        previousDis = 0;
        previousAngle = 0;
        previousPosRecord = Vector3.zero;
    }
    /// <summary>
    /// 双点按压事件处理
    /// </summary>
    /// <param name="firstPoint">第一个位置</param>
    /// <param name="secondPoint">第二个位置</param>
    /// <param name="secondPointUp">第二个点是否已释放</param>
    private void TwoPointUpdate(Vector3 firstPoint, Vector3 secondPoint, bool secondPointUp)
    {
        //屏幕转归一化视口
        Vector3 fp = Camera.main.ScreenToViewportPoint(firstPoint);
        // Both points are converted to viewport space, so distances and positions are fractions of
        // the screen rather than pixels.
        Vector3 sp = Camera.main.ScreenToViewportPoint(secondPoint);

        //缩放
        if (previousDis == 0)
        {
            // On the first frame after a reset only the finger distance is stored, and the scale
            // stays unchanged.
            previousDis = (new Vector2(sp.x, sp.y) - new Vector2(fp.x, fp.y)).magnitude;
        }
        else
        {
            float distance = (new Vector2(sp.x, sp.y) - new Vector2(fp.x, fp.y)).magnitude;
            // Example: the fingers spread from 0.2 to 0.3 of the screen apart, giving 0.1 × 5 ×
            // scaleSpeed 1 = 0.5 added to every scale axis.
            float deltaDis = (distance - previousDis) * 5 * scaleSpeed;
            previousDis = distance;

            //缩放幅度
            trans.localScale += new Vector3(deltaDis, deltaDis, deltaDis);

            //缩放极限值约束
            if (trans.localScale.x < scaleMin)
            {
                // Only the x axis is tested, but all three axes are set to the limit. The scale
                // therefore stays uniform after clamping.
                trans.localScale = Vector3.one * scaleMin;
            }
            else if (trans.localScale.x > scaleMax)
            {
                trans.localScale = Vector3.one * scaleMax;
            }

            if (secondPointUp)
            {
                // Clearing the distance when a finger lifts makes the next pinch measure from its
                // own start.
                previousDis = 0;
            }
        }

        //旋转
        if (canRotate)
        {
            //第一个点击时记录角度
            if (previousAngle == 0)
            {
                // This is the direction of the vector from the first to the second point, in
                // degrees from -180 to 180. An angle of exactly zero also reads as "unset".
                previousAngle = Mathf.Atan2(sp.y - fp.y, sp.x - fp.x) * 180f / 3.1415926f;
            }
            //获取相对当期触摸点的角度
            else
            {
                float angle = Mathf.Atan2(sp.y - fp.y, sp.x - fp.x) * 180f / 3.1415926f;
                // Example: 30 degrees before and 40 now gives a delta of -10, and subtracting it
                // adds 10 to z. The object therefore turns the same way as the fingers.
                float deltaAngle = previousAngle - angle;
                previousAngle = angle;

                //相对坐标系下旋转单位角度
                Vector3 pos = trans.localEulerAngles;
                pos.z -= deltaAngle;
                trans.localEulerAngles = pos;
                
                //释放点击清空记录差
                if (secondPointUp)
                {
                    previousAngle = 0;
                }
            }
        }

        //移动（只使用一个点的来操作控制）
        if (canMove && !Application.isEditor)
        {
            //屏幕转归一化视口
            Vector3 currentPos = Camera.main.ScreenToViewportPoint(Input.mousePosition);
            // Movement reads Input.mousePosition, not the two touch points, and is skipped in the
            // editor. The first frame only stores the baseline.
            if (previousPosRecord == Vector3.zero)
            {
                previousPosRecord = currentPos;
            }
            else
            {
                // The delta is in screen fractions times moveSpeed. With moveSpeed 1, a swipe
                // across the whole screen moves the object by 1 unit or pixel.
                Vector3 deltaPos = (currentPos - previousPosRecord) * moveSpeed;
                previousPosRecord = currentPos;

                Vector3 nowPos = trans.localPosition;
                if (rectTrans)
                {
                    // UI objects are moved by anchoredPosition, so the limits are in canvas pixels
                    // relative to the anchor.
                    nowPos = rectTrans.anchoredPosition;
                }

                // With a user-facing device camera the horizontal movement is mirrored to match
                // the mirrored picture.
                if (Vuforia.CameraDevice.Instance.GetCameraDirection() == Vuforia.CameraDevice.CameraDirection.CAMERA_FRONT)
                {
                    nowPos.x -= deltaPos.x;
                }
                else
                {
                    nowPos.x += deltaPos.x;
                }

                nowPos.y += deltaPos.y;

                //移动约束
                if (nowPos.x < moveLimitL)
                {
                    // The x and y axes are each clamped into their own range. With the defaults
                    // the object stays within ±500 on both axes.
                    nowPos.x = moveLimitL;
                }
                else if (nowPos.x > moveLimitR)
                {
                    nowPos.x = moveLimitR;
                }

                if (nowPos.y < moveLimitB)
                {
                    nowPos.y = moveLimitB;
                }
                else if (nowPos.y > moveLimitT)
                {
                    nowPos.y = moveLimitT;
                }

                if (rectTrans)
                {
                    // Only x and y are written back. z is left as it was in both branches.
                    rectTrans.anchoredPosition = new Vector2(nowPos.x, nowPos.y);
                }
                else
                {
                    trans.localPosition = nowPos;
                }


                if (secondPointUp)
                {
                    // Clearing the position record when a finger lifts stops the next gesture from
                    // jumping by the distance between the two gestures.
                    previousPosRecord = Vector3.zero;
                }
            }
        }
    }
}
