/*
 * Spawns one actor prefab under this object, grows it in from zero scale with a two-second tween,
 * and records the trackable it belongs to. CreateActor must run before SetActorsCheckLayer,
 * because that method writes into the recorded trackable. SetActorTrackableEventHandlerInChilds
 * instead sets the flag on every handler under _actorTarget.
 */
using System;
using UnityEngine;

public class ActorManager : MonoBehaviour
{

    public GameObject _actorTarget;

    internal Room.MyActor _currActor;
    internal ActorTrackableEventHandler _currTrackable;


    public void CreateActor(GameObject actorPrefab, ActorTrackableEventHandler trackable, Action callback = null)
    {
        // Only one actor can exist at a time. A second call returns early, so no prefab is
        // instantiated and the callback doesn't run.
        if (_currActor)
            return;

        GameObject go = Instantiate(actorPrefab);
        _currActor = go.GetComponentInChildren<Room.MyActor>();

        go.transform.SetParent(transform, false);
        go.transform.localPosition = Vector3.zero;
        go.transform.localEulerAngles = new Vector3(0, 0, 0);
        // Scale starts at zero so the tween below grows the actor from nothing to its final size.
        go.transform.localScale = Vector3.zero;
        BTween.Scale(go.transform, new Vector3(0.142283f, 0.142283f, 0.142283f), 2, BTween.EaseType.Linear);

        _currTrackable = trackable;

        // This runs after _currTrackable is assigned, since SetActorsCheckLayer dereferences it;
        // here it switches position checking off.
        SetActorsCheckLayer("123", false);

        if (callback != null)
            callback();
        
    }

    public void SetActorTrackableEventHandlerInChilds(bool boolean)
    {
        int childrenCount = _actorTarget.transform.childCount;

        ActorTrackableEventHandler[] arr = _actorTarget.transform.GetComponentsInChildren<ActorTrackableEventHandler>();
        for (int i = 0; i < arr.Length; i++)
        {
            arr[i]._positionCheck = boolean;
        }
    }

    public void SetActorsCheckLayer(string _layer, bool boolean)
    {
        _currTrackable._checkLayerName = _layer;
        _currTrackable._positionCheck = boolean;
    }

}
