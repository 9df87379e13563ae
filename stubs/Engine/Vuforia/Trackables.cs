// Stand-in for the AR camera SDK's trackables: image targets and virtual buttons whose state the host sets.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { NOT_FOUND = -1, UNKNOWN, UNDEFINED, DETECTED, TRACKED, EXTENDED_TRACKED }

        [System.NonSerialized] List<ITrackableEventHandler> mHandlers = new List<ITrackableEventHandler>();
        string mTrackableName;

        [field: System.NonSerialized]
        public Status CurrentStatus { get; private set; } = Status.NOT_FOUND;

        // Set by the host (the target's name in the device database); the object's name until then.
        public string TrackableName
        {
            get { return mTrackableName ?? name; }
            set { mTrackableName = value; }
        }

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
        {
            if (mHandlers == null) mHandlers = new List<ITrackableEventHandler>();
            if (!mHandlers.Contains(handler)) mHandlers.Add(handler);
        }

        // Host hook: the camera now sees the target in state s (card shown, moved away, hidden).
        // Handlers hear only of a change, as the device reports it.
        public void SetStatus(Status s)
        {
            Status prev = CurrentStatus;
            if (prev == s) return;
            CurrentStatus = s;
            if (mHandlers == null) return;
            foreach (ITrackableEventHandler h in mHandlers.ToArray())
                h.OnTrackableStateChanged(prev, s);
        }
    }

    public class ImageTarget
    {
        readonly TrackableBehaviour mBehaviour;
        internal ImageTarget(TrackableBehaviour behaviour) { mBehaviour = behaviour; }
        public string Name { get { return mBehaviour.TrackableName; } }
    }

    public class ImageTargetBehaviour : TrackableBehaviour
    {
        public ImageTarget ImageTarget { get { return new ImageTarget(this); } }
    }

    public class VirtualButtonBehaviour : MonoBehaviour
    {
        // Set by the host: a finger covers the button area on the card.
        public bool Pressed { get; set; }
    }
}
