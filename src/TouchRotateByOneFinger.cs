// 功能：
// #单指拖动，物体旋转

using UnityEngine;

/// <summary>
/// 单手指拖动旋转，可选轴
/// </summary>
public class TouchRotateByOneFinger : MonoBehaviour
{
    /// <summary>
    /// 是否启用自由角度旋转
    /// </summary>
    public bool freeRotation;
    /// <summary>
    /// 是否启用X轴旋转
    /// </summary>
    public bool xAxisEnable = true;
    /// <summary>
    /// 是否启用Y轴旋转
    /// </summary>
    public bool yAxisEnable = true;
    /// <summary>
    /// 拖动速度
    /// </summary>
    public float dragSpeed = 1f;
    /// <summary>
    /// 是否启用自动旋转
    /// </summary>
    public bool autoRotate = true;
    /// <summary>
    /// 自动旋转速度
    /// </summary>
    public float autoRotateSpeed = 10f;
    /// <summary>
    /// 是否自动旋转
    /// </summary>
    private bool canAutoRotate = true;

    /// <summary>
    /// 变换组件
    /// </summary>
    private Transform trans;

    /// <summary>
    /// OnDown records the pointer baseline, sets canDrag and stops auto rotation, so enabling
    /// behaves like a fresh press. The check below then turns auto rotation back on whenever
    /// autoRotate is set.
    /// </summary>
    void OnEnable()
    {
        OnDown();
        if (autoRotate)
        {
            canAutoRotate = true;
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    void Start()
    {
        // Start runs after OnEnable, so cameraTrans is still unset during that first OnDown;
        // OnDown does not read it.
        trans = transform;
        // The auto rotation and OnMove use the main camera's axes as rotation axes, so Camera.main
        // must exist when Start runs.
        cameraTrans = Camera.main.transform;
    }

    /// <summary>
    /// 主循环
    /// </summary>
    void Update()
    {
        // In the editor the left mouse button drives the drag. Elsewhere the gesture is read from
        // touches, but OnDown and OnMove still take the position from Input.mousePosition in both
        // paths.
        if (Application.isEditor)
        {
            if (Input.GetMouseButtonDown(0))
            {
                OnDown();
            }
            if (Input.GetMouseButton(0))
            {
                OnMove();
            }
            if (Input.GetMouseButtonUp(0))
            {
                OnUp();
            }
        }
        else
        {
            // Only exactly one finger counts. Frames with two or more touches, or a stationary
            // single touch, change nothing here.
            if (Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    OnDown();
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    OnMove();
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
                {
                    OnUp();
                }
            }
            // 两指同时抬起时没有单指的抬起，手指全部离开也算释放
            else if (Input.touchCount == 0 && canDrag)
            {
                OnUp();
            }
        }

        //自动旋转
        if (autoRotate && canAutoRotate)
        {
            // Free rotation spins about the camera's up axis. Otherwise it spins about the
            // object's own up axis, so a tilted object keeps turning about its tilt.
            if (freeRotation)
            {
                trans.Rotate(cameraTrans.up, autoRotateSpeed * Time.deltaTime, Space.World);
            }
            else
            {
                trans.Rotate(trans.up, autoRotateSpeed * Time.deltaTime, Space.World);
            }
        }
    }

    /// <summary>
    /// 触摸按下
    /// </summary>
    public void OnDown()
    {
        //禁用定位相关行为组件
        RotateUpdate ru = GetComponent<RotateUpdate>();
        // Any RotateUpdate or RotateLerpUpdate on the same object is switched off at each press,
        // and nothing in this class turns it back on.
        RotateLerpUpdate rlu = GetComponent<RotateLerpUpdate>();
        if (ru)
        {
            ru.enabled = false;
        }
        if (rlu)
        {
            rlu.enabled = false;
        }

        canDrag = true;
        canAutoRotate = false;
        // The baseline is in viewport units (0 to 1 across the screen), so the drag speed does not
        // depend on the screen resolution.
        previousPos = Camera.main.ScreenToViewportPoint(Input.mousePosition);
    }

    /// <summary>
    /// 触摸移动
    /// </summary>
    private void OnMove()
    {
        if (canDrag)
        {
            //移动速度
            Vector3 pos = Camera.main.ScreenToViewportPoint(Input.mousePosition);
            // Example: a pointer that moves a tenth of the screen width in one frame gives 0.1 ×
            // 150 × dragSpeed 1 = 15 degrees of rotation.
            Vector3 deltaPos = (pos - previousPos) * 150f * dragSpeed;
            previousPos = pos;

            //前置摄影机切换视角，控制方向相反
            if (Vuforia.CameraDevice.Instance.GetCameraDirection() == Vuforia.CameraDevice.CameraDirection.CAMERA_FRONT)
            {
                // When the device camera faces the user, the horizontal drag is mirrored so that
                // the turn direction follows the finger.
                deltaPos.x *= -1;
            }

            //自由角度旋转
            if (freeRotation)
            {
                if (xAxisEnable)
                {
                    // The angle is negated so that a drag to the right (positive x) turns the
                    // object the opposite way about the up axis.
                    trans.Rotate(cameraTrans.up, -deltaPos.x, Space.World);
                }
                if (yAxisEnable)
                {
                    trans.Rotate(cameraTrans.right, deltaPos.y, Space.World);
                }
            }
            else
            {
                //当与摄影机方向相反时，控制方向更改
                float dot = Vector3.Dot(trans.up, cameraTrans.up);
                // A negative dot product means the object's up axis points away from the camera's
                // up axis, for example when it is upside down. Flipping x keeps the horizontal
                // drag direction consistent with what is seen.
                if (dot < 0)
                {
                    deltaPos.x *= -1;
                }
                if (xAxisEnable)
                {
                    trans.Rotate(trans.up, -deltaPos.x, Space.World);
                }
                if (yAxisEnable)
                {
                    trans.Rotate(cameraTrans.right, deltaPos.y, Space.World);
                }
            }
        }
    
    }

    /// <summary>
    /// 触摸释放
    /// </summary>
    private void OnUp()
    {
        // Releasing ends the drag. Auto rotation resumes only when autoRotate is still set.
        canDrag = false;
        if (autoRotate)
        {
            canAutoRotate = true;
        }
    }

    /// <summary>
    /// canDrag gates OnMove. It is set by OnDown and cleared by OnUp.
    /// </summary>
    private bool canDrag;
    private Vector3 previousPos;
    private Transform cameraTrans;

    /// <summary>
    /// 开始自动旋转
    /// </summary>
    public void StartAutoRotate()
    {
        // Both flags are set, so auto rotation starts even if it was turned off in the inspector.
        autoRotate = true;
        canAutoRotate = true;
        // The drag baseline is reset to the current pointer position, so a drag that is still
        // active does not jump by the distance moved since the last baseline.
        previousPos = Camera.main.ScreenToViewportPoint(Input.mousePosition);
    }
}
