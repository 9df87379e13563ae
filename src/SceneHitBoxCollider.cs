/*
 * OnHit forwards the card id to PlayerControl.HitSceneBox, which requires a PlayerControl on this
 * object or an ancestor. Leave events only log.
 */
using UnityEngine;

public class SceneHitBoxCollider : HitBoxCollider {
	
	public override void BoxColliderEvent(CommonTrackableEventHandler.HitState state,int cardID)
	{
		base.BoxColliderEvent (state, cardID);
		switch (state) {
			case CommonTrackableEventHandler.HitState.Leave:
			{
				break;
			}
			case CommonTrackableEventHandler.HitState.OnHit:
			{
				transform.GetComponentInParent<PlayerControl>().HitSceneBox(cardID);
				break;
			}
		}
	}
}
