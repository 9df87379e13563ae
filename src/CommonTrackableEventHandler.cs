/*
 * Base Vuforia handler for card targets. Start registers it with the TrackableBehaviour on the
 * same object. Vuforia's status changes are sorted into found or lost; each runs an overridable
 * hook first, then every callback in the matching list, in registration order. Subclasses override
 * the hooks and the registration, and outside code subscribes through the Register and Remove
 * methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vuforia;

public class CommonTrackableEventHandler : MonoBehaviour,
        ITrackableEventHandler
{
    /// <summary>
    /// Hit states offered to subclasses and hit box components; a new handler starts in Leave.
    /// </summary>
    public enum HitState
    {
        OnHit,
        Leave
    }

    #region PRIVATE_MEMBER_VARIABLES

    /// <summary>
    /// Set only by the base registration; callbacks receive this value, so a subclass that
    /// overrides registration without assigning it passes null.
    /// </summary>
    private TrackableBehaviour mTrackableBehaviour;

    protected HitState _hitState = HitState.Leave;

    /// <summary>
    /// Separate lists of found and lost subscribers, each holding a given delegate at most once
    /// because registration checks Contains first.
    /// </summary>
    private List<Action<TrackableBehaviour>> _foundListCallBack = new List<Action<TrackableBehaviour>>();
    private List<Action<TrackableBehaviour>> _lostListCallBack = new List<Action<TrackableBehaviour>>();

    #endregion // PRIVATE_MEMBER_VARIABLES


    #region PROPERTIES

    public HitState CurrentHtiState
    {
        get { return _hitState; }
    }

    #endregion // PROPERTIES



    #region UNITY_MONOBEHAVIOUR_METHODS

    /// <summary>
    /// Registration goes through the virtual method so subclasses can bind to a more specific
    /// behaviour, such as ImageTargetBehaviour.
    /// </summary>
    void Start()
    {
        RegisterTrackableEventHandler();
    }

    #endregion // UNITY_MONOBEHAVIOUR_METHODS

    protected virtual void RegisterTrackableEventHandler()
    {
        mTrackableBehaviour = GetComponent<TrackableBehaviour>();
        if (mTrackableBehaviour)
        {
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }
    }

    #region PUBLIC_METHODS

    /// <summary>
    /// Implementation of the ITrackableEventHandler function called when the
    /// tracking state changes.
    /// </summary>
    public virtual void OnTrackableStateChanged(
                                    TrackableBehaviour.Status previousStatus,
                                    TrackableBehaviour.Status newStatus)
    {
        // DETECTED, TRACKED and EXTENDED_TRACKED count as found; every other status, including
        // NO_POSE, is treated as lost.
        if (newStatus == TrackableBehaviour.Status.DETECTED ||
            newStatus == TrackableBehaviour.Status.TRACKED ||
            newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
        {
            OnTrackingFound();
        }
        else
        {
            OnTrackingLost();
        }
    }

    #endregion // PUBLIC_METHODS



    #region PRIVATE_METHODS

    /// <summary>
    /// The subclass hook runs before the subscribers, so subscribers see any state it has already
    /// changed.
    /// </summary>
    private void OnTrackingFound()
    {
        TrackingFound();
        doTrackingFound();
    }

    private void OnTrackingLost()
    {
        TrackingLost();
        doTrackingLost();
    }

    protected virtual void TrackingFound()
    {

    }

    protected virtual void TrackingLost()
    {

    }

    private void doTrackingLost()
    {
        for (int i = 0; i < _lostListCallBack.Count; i++)
        {
            // Each callback has its own try, so one throwing subscriber is logged and the rest of
            // the list still runs.
            try
            {
                if (_lostListCallBack[i] != null)
                {
                    _lostListCallBack[i].Invoke(mTrackableBehaviour);
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }
    }
    private void doTrackingFound()
    {
        for (int i = 0; i < _foundListCallBack.Count; i++)
        {
            try
            {
                if (_foundListCallBack[i] != null)
                {
                    _foundListCallBack[i].Invoke(mTrackableBehaviour);
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }
    }

    /// <summary>
    /// Delegate equality decides duplicates: registering the same method on the same target twice
    /// adds it once.
    /// </summary>
    public void RegisterFoundEventCallBack(Action<TrackableBehaviour> callback)
    {
        if (!_foundListCallBack.Contains(callback))
        {
            _foundListCallBack.Add(callback);
        }
    }

    /// <summary>
    /// Removing a delegate that was never registered does nothing.
    /// </summary>
    public void RemoveFoundEventCallBack(Action<TrackableBehaviour> callback)
    {
        if (_foundListCallBack.Contains(callback))
        {
            _foundListCallBack.Remove(callback);
        }
    }

    public void RegisterLostEventCallBack(Action<TrackableBehaviour> callback)
    {
        if (!_lostListCallBack.Contains(callback))
        {
            _lostListCallBack.Add(callback);
        }
    }

    public void RemoveLostEventCallBack(Action<TrackableBehaviour> callback)
    {
        if (_lostListCallBack.Contains(callback))
        {
            _lostListCallBack.Remove(callback);
        }
    }
    #endregion // PRIVATE_METHODS
}
