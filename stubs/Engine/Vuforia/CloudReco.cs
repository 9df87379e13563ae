// Stand-in for the AR camera SDK's trackers and cloud recognition: results are the ones the host hands in.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public class TrackerManager
    {
        public static readonly TrackerManager Instance = new TrackerManager();

        readonly Dictionary<Type, Tracker> mTrackers = new Dictionary<Type, Tracker>();

        public T GetTracker<T>() where T : Tracker, new()
        {
            Tracker t;
            if (!mTrackers.TryGetValue(typeof(T), out t)) mTrackers[typeof(T)] = t = new T();
            return (T)t;
        }
    }

    public abstract class Tracker
    {
        /// <summary>
        /// The body is empty in this stub, so stopping a tracker has no effect; in Vuforia, Stop
        /// halts the tracker's work on camera frames.
        /// </summary>
        public void Stop() { }
    }

    public class ObjectTracker : Tracker
    {
        public TargetFinder TargetFinder { get; } = new TargetFinder();
    }

    public class TargetFinder
    {
        public enum InitState { INIT_ERROR_SERVICE_NOT_AVAILABLE, INIT_ERROR_NO_NETWORK_CONNECTION }

        public enum UpdateState
        {
            UPDATE_ERROR_AUTHORIZATION_FAILED, UPDATE_ERROR_PROJECT_SUSPENDED, UPDATE_ERROR_NO_NETWORK_CONNECTION,
            UPDATE_ERROR_SERVICE_NOT_AVAILABLE, UPDATE_ERROR_BAD_FRAME_QUALITY, UPDATE_ERROR_UPDATE_SDK,
            UPDATE_ERROR_TIMESTAMP_OUT_OF_RANGE, UPDATE_ERROR_REQUEST_TIMEOUT
        }

        public struct TargetSearchResult
        {
            public string TargetName;
            public string UniqueTargetId;
            public string MetaData;
        }

        readonly List<ImageTargetBehaviour> mEnabled = new List<ImageTargetBehaviour>();

        // Makes the given object the found target: it carries an image target named after the result.
        public ImageTargetBehaviour EnableTracking(TargetSearchResult result, GameObject go)
        {
            ImageTargetBehaviour target = go.GetComponent<ImageTargetBehaviour>();
            if (!target) target = go.AddComponent<ImageTargetBehaviour>();
            target.TrackableName = result.TargetName;
            go.name = result.TargetName;
            mEnabled.Add(target);
            return target;
        }

        public void ClearTrackables(bool destroyGameObjects)
        {
            Debug.Log("Cloud targets cleared: " + mEnabled.Count);
            foreach (ImageTargetBehaviour t in mEnabled)
            {
                if (!t) continue;
                t.SetStatus(TrackableBehaviour.Status.NOT_FOUND);
                if (destroyGameObjects) UnityEngine.Object.Destroy(t.gameObject);
            }
            mEnabled.Clear();
        }
    }

    public interface ICloudRecoEventHandler
    {
        void OnInitialized();
        void OnInitError(TargetFinder.InitState initError);
        void OnUpdateError(TargetFinder.UpdateState updateError);
        void OnStateChanged(bool scanning);
        void OnNewSearchResult(TargetFinder.TargetSearchResult targetSearchResult);
    }

    public class CloudRecoBehaviour : MonoBehaviour
    {
        [NonSerialized] List<ICloudRecoEventHandler> mHandlers = new List<ICloudRecoEventHandler>();
        [NonSerialized] List<ICloudRecoEventHandler> mToInit = new List<ICloudRecoEventHandler>();
        bool mEnabled = true;

        public bool CloudRecoEnabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value) return;
                mEnabled = value;
                foreach (ICloudRecoEventHandler h in mHandlers.ToArray()) h.OnStateChanged(value);
            }
        }

        // The handler hears OnInitialized on the next frame, when the recogniser is up.
        public void RegisterEventHandler(ICloudRecoEventHandler handler)
        {
            mHandlers.Add(handler);
            mToInit.Add(handler);
        }

        void Update()
        {
            if (mToInit.Count == 0) return;
            ICloudRecoEventHandler[] due = mToInit.ToArray();
            mToInit.Clear();
            foreach (ICloudRecoEventHandler h in due) h.OnInitialized();
        }

        // Host hook: the cloud found r. Nothing is found while recognition is off.
        public void HandResult(TargetFinder.TargetSearchResult r)
        {
            if (!mEnabled) return;
            foreach (ICloudRecoEventHandler h in mHandlers.ToArray()) h.OnNewSearchResult(r);
        }

        // Host hook: a search failed with e.
        public void FailUpdate(TargetFinder.UpdateState e)
        {
            foreach (ICloudRecoEventHandler h in mHandlers.ToArray()) h.OnUpdateError(e);
        }

        // Host hook: the recogniser failed to start with e.
        public void FailInit(TargetFinder.InitState e)
        {
            mToInit.Clear();
            foreach (ICloudRecoEventHandler h in mHandlers.ToArray()) h.OnInitError(e);
        }
    }
}
