/*
 * Listens to the sibling TrackableBehaviour and treats detected, tracked and extended-tracked as
 * found and every other status as lost. It announces each change through EventManager with itself
 * as the payload, so listeners can read its id and isTracking. The mesh renderer is hidden at
 * start.
 */
using UnityEngine;
using Vuforia;

public class MyTrackableEventHandler : MonoBehaviour, ITrackableEventHandler
{
    public string id;

    private TrackableBehaviour myTrackableBehaviour;

    [HideInInspector]
    public bool isTracking;

    // 新收到的消息
    public static string OnTrackingFoundMsg = "OnTrackingFound";
    public static string OnTrackingLostMsg = "OnTrackingLost";

    #region UNTIY_MONOBEHAVIOUR_METHODS

    void Start()
    {
        // 隐藏图片
        GetComponent<MeshRenderer>().enabled = false;

        myTrackableBehaviour = GetComponent<TrackableBehaviour>();

        if (myTrackableBehaviour)
        {
            myTrackableBehaviour.RegisterTrackableEventHandler(this);
        }
    }

    #endregion // UNTIY_MONOBEHAVIOUR_METHODS

    #region PUBLIC_METHODS

    public void OnTrackableStateChanged(
                                    TrackableBehaviour.Status previousStatus,
                                    TrackableBehaviour.Status newStatus)
    {
        if (newStatus == TrackableBehaviour.Status.DETECTED ||
            newStatus == TrackableBehaviour.Status.TRACKED ||
            newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
        {
            OnTrackingFound();
        }
        else
        {
            // Lost is sent on every non-tracking status, even when the previous status was also
            // non-tracking, because previousStatus is never checked.
            OnTrackingLost();
        }
    }
    #endregion // PUBLIC_METHODS

    #region PROTECTED_METHODS

    /// <summary>
    /// isTracking is set before the event is sent, so listeners see the new value; the method is
    /// virtual, so subclasses can extend it.
    /// </summary>
    protected virtual void OnTrackingFound()
    {
        isTracking = true;

        EventManager.SendEvent(OnTrackingFoundMsg, this);
    }

    protected virtual void OnTrackingLost()
    {
        isTracking = false;

        EventManager.SendEvent(OnTrackingLostMsg, this);
    }
    #endregion // PROTECTED_METHODS 
}
