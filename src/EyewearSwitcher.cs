/*
 * Switches a Vuforia scene between normal single-view and optical see-through stereo viewing,
 * either from eyewearModeOnStart when Vuforia starts or from calls to the public switch methods.
 * The last instance to wake is kept as a static singleton. isEyewearMode records the current mode
 * and showSightBead remembers the last requested marker visibility, so each mode switch calls
 * ShowSightBead again to lay out the left and right marker objects for the new mode. Each frame it
 * also keeps the camera named StereoCameraRight on the right half of the screen.
 */
using UnityEngine;
using Vuforia;

public class EyewearSwitcher : MonoBehaviour
{

    //----------------------------------------------

    // Singleton
    private static EyewearSwitcher instance;
    public static EyewearSwitcher Instance { get { return instance; } }

    //----------------------------------------------

    public bool eyewearModeOnStart;

    public GameObject sightBeadL;
    public GameObject sightBeadR;

    [HideInInspector]
    public bool isEyewearMode;

    Camera stereoCameraRight;
    bool showSightBead;

    //----------------------------------------------
    ScreenOrientation defaultScreenOrientation;

    void Awake()
    {
        instance = this;

        // Captured before any forced landscape, so QuitEyewearMode can restore it.
        defaultScreenOrientation = Screen.orientation;

        VuforiaBehaviour.Instance.RegisterVuforiaStartedCallback(OnVuforiaStarted);
    }

    void OnVuforiaStarted()
    {
        // Mirrors the eyewear type Vuforia reports at start. The branches below call a switch only
        // when that type disagrees with eyewearModeOnStart.
        isEyewearMode = DigitalEyewearBehaviour.Instance.GetEyewearType() != DigitalEyewearAbstractBehaviour.EyewearType.None;

        if (eyewearModeOnStart)
        {
            if (DigitalEyewearBehaviour.Instance.GetEyewearType() == DigitalEyewearAbstractBehaviour.EyewearType.None)
            {
                SwitchToEyewearMode();
            }
        }
        else
        {
            if (DigitalEyewearBehaviour.Instance.GetEyewearType() != DigitalEyewearAbstractBehaviour.EyewearType.None)
            {
                QuitEyewearMode();
            }
        }
    }

    void Update()
    {
        if (!stereoCameraRight)
        {
            // The search repeats every frame while no camera is cached. Once one is found, only
            // the rect assignment runs each frame.
            GameObject stereoCameraRightObj = GameObject.Find("StereoCameraRight");

            if (stereoCameraRightObj)
                stereoCameraRight = stereoCameraRightObj.GetComponent<Camera>();
        }
        else
        {
            // always use 'StereoCameraRight' for eyewear mode
            stereoCameraRight.rect = new Rect(0.5f, 0, 0.5f, 1);
        }
    }

    //------------------------------------------------

    /// <summary>
    /// All values:
    /// EyewearType.None;
    /// EyewearType.VideoSeeThrough;
    /// EyewearType.OpticalSeeThrough;
    /// </summary>
    public void SwitchToEyewearMode()
    {
        bool stopped = CameraDevice.Instance.Stop();
        // Deinit is tried only if Stop succeeded. If either returns false, the method changes
        // nothing, including isEyewearMode.
        bool deInit = stopped && CameraDevice.Instance.Deinit();

        if (stopped && deInit)
        {
            // force landscape
            Screen.orientation = ScreenOrientation.LandscapeLeft;

            DigitalEyewearBehaviour.Instance.SetEyewearType(DigitalEyewearAbstractBehaviour.EyewearType.OpticalSeeThrough);
            DigitalEyewearBehaviour.Instance.SetStereoCameraConfiguration(DigitalEyewearAbstractBehaviour.StereoFramework.Vuforia);
            DigitalEyewearBehaviour.Instance.SetViewerActive(true, true);

            isEyewearMode = true;

            // 显示下标记点
            ShowSightBead(showSightBead);
        }
    }

    public void QuitEyewearMode()
    {
        Screen.orientation = defaultScreenOrientation;

        DigitalEyewearBehaviour.Instance.SetEyewearType(DigitalEyewearAbstractBehaviour.EyewearType.None);
        DigitalEyewearBehaviour.Instance.SetViewerActive(false, false);

        isEyewearMode = false;

        ShowSightBead(showSightBead);
    }

    public void ShowSightBead(bool b)
    {
        showSightBead = b;

        if (isEyewearMode)
        {
            if (sightBeadL)
                sightBeadL.SetActive(b);

            if (sightBeadR)
                sightBeadR.SetActive(b);

            // 并排模式下，距离眼睛的位置随意调整
            if (b)
            {
                if (sightBeadL)
                {
                    // Each eye gets a marker 0.03 to its side of centre and 0.1 in front, scaled
                    // to 0.005.
                    sightBeadL.transform.localPosition = new Vector3(-0.03f, 0, 0.1f);
                    sightBeadL.transform.localScale = Vector3.one * 0.005f;
                }

                if (sightBeadR)
                {
                    sightBeadR.transform.localPosition = new Vector3(0.03f, 0, 0.1f);
                    sightBeadR.transform.localScale = Vector3.one * 0.005f;
                }
            }
        }
        else
        {
            if (sightBeadL)
                sightBeadL.SetActive(b);

            // In normal mode only the left marker is used, placed dead centre. The right marker is
            // hidden even when b is true.
            if (sightBeadR)
                sightBeadR.SetActive(false);

            // 普通模式下，标记点位于屏幕正中
            if (b)
            {
                if (sightBeadL)
                {
                    sightBeadL.transform.localPosition = new Vector3(0, 0, 0.1f);
                    sightBeadL.transform.localScale = Vector3.one * 0.005f;
                }
            }
        }
    }
}
