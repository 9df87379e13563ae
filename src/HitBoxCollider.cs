/*
 * Base for box colliders that receive hit events. Both overloads only log the state with the
 * trackable name or card id, and subclasses override the card-id overload.
 */
using UnityEngine;
using Vuforia;
public class HitBoxCollider : MonoBehaviour {
	
	public virtual void BoxColliderEvent(CommonTrackableEventHandler.HitState state,TrackableBehaviour currentTrackable)
	{
		Debug.Log("HItState="+state+",TrackableName="+currentTrackable.TrackableName);
	}
	
	public virtual void BoxColliderEvent(CommonTrackableEventHandler.HitState state,int cardId)
	{
		Debug.Log("HItState="+state+",cardId="+cardId);
	}
}
