// Stand-in for the AR camera SDK's camera: the AR behaviour, the camera device and the eyewear setup, holding the state the code sets.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public interface IVideoBackgroundEventHandler
    {
        void OnVideoBackgroundConfigChanged();
    }

    public class VuforiaBehaviour : MonoBehaviour
    {
        static VuforiaBehaviour mInstance;

        public static VuforiaBehaviour Instance
        {
            get
            {
                if (!mInstance) mInstance = FindObjectOfType<VuforiaBehaviour>();
                return mInstance;
            }
        }

        [NonSerialized] List<Action> mStartedCallbacks = new List<Action>();
        [NonSerialized] List<Action<bool>> mPauseCallbacks = new List<Action<bool>>();

        // Called once on the first frame after registration: the camera has started by then.
        public void RegisterVuforiaStartedCallback(Action callback)
        {
            mStartedCallbacks.Add(callback);
        }

        // Called with true when the app loses focus (the camera pauses), false when it is back.
        public void RegisterOnPauseCallback(Action<bool> callback)
        {
            mPauseCallbacks.Add(callback);
        }

        public void UnregisterVuforiaStartedCallback(Action callback)
        {
            mStartedCallbacks.Remove(callback);
        }

        public void UnregisterOnPauseCallback(Action<bool> callback)
        {
            mPauseCallbacks.Remove(callback);
        }

        void OnApplicationFocus(bool hasFocus)
        {
            foreach (Action<bool> a in mPauseCallbacks.ToArray()) a(!hasFocus);
        }

        void Update()
        {
            if (mStartedCallbacks.Count == 0) return;
            Action[] due = mStartedCallbacks.ToArray();
            mStartedCallbacks.Clear();
            foreach (Action a in due) a();
        }
    }

    public class CameraDevice
    {
        public enum CameraDirection { CAMERA_DEFAULT, CAMERA_FRONT }
        public enum FocusMode { FOCUS_MODE_CONTINUOUSAUTO, FOCUS_MODE_TRIGGERAUTO }

        public static readonly CameraDevice Instance = new CameraDevice();

        // The AR behaviour opens the back camera at start.
        bool mInited = true;
        bool mStarted = true;
        CameraDirection mDirection = CameraDirection.CAMERA_DEFAULT;

        public bool Init(CameraDirection direction)
        {
            if (mInited) return false;
            mInited = true;
            mDirection = direction;
            Debug.Log("Camera opened " + direction);
            return true;
        }

        public bool Deinit()
        {
            if (mStarted) return false;
            mInited = false;
            return true;
        }

        public bool Start()
        {
            if (!mInited) return false;
            mStarted = true;
            return true;
        }

        public bool Stop()
        {
            mStarted = false;
            return true;
        }

        public CameraDirection GetCameraDirection()
        {
            return mDirection;
        }

        // Host view of the focus mode last set.
        public bool SetFocusMode(FocusMode mode)
        {
            Debug.Log("Camera focus mode " + mode);
            return true;
        }
    }

    public class DigitalEyewearAbstractBehaviour : MonoBehaviour
    {
        public enum EyewearType { None, OpticalSeeThrough }
        public enum StereoFramework { Vuforia }

        EyewearType mType = EyewearType.None;
        StereoFramework mStereoFramework;
        bool mViewerActive;

        public EyewearType GetEyewearType() { return mType; }
        public void SetEyewearType(EyewearType type) { mType = type; }
        public void SetStereoCameraConfiguration(StereoFramework framework) { mStereoFramework = framework; }
        public void SetViewerActive(bool isActive, bool reinitializeCamera) { mViewerActive = isActive; }
    }

    public class DigitalEyewearBehaviour : DigitalEyewearAbstractBehaviour
    {
        static DigitalEyewearBehaviour mInstance;

        public static DigitalEyewearBehaviour Instance
        {
            get
            {
                if (!mInstance) mInstance = FindObjectOfType<DigitalEyewearBehaviour>();
                return mInstance;
            }
        }
    }
}
