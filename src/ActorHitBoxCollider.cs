/*
 * On an OnHit event, passes the card id to HitActorBox on the PlayerControl found on this object
 * or its nearest ancestor. Leave only gets the base log line.
 */
using UnityEngine;

public class ActorHitBoxCollider : HitBoxCollider {
	
	public override void BoxColliderEvent(CommonTrackableEventHandler.HitState state, int cardId)
	{
		base.BoxColliderEvent(state, cardId);
		switch (state) {
			case CommonTrackableEventHandler.HitState.Leave:
			{
				break;
			}
			case CommonTrackableEventHandler.HitState.OnHit:
			{
				GetComponentInParent<PlayerControl>().HitActorBox(cardId);
				break;
			}
		}
	}
}
