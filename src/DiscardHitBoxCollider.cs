/*
 * Recycle-box collider: OnHit forwards the card id to PlayerControl.HitSkillCardBox, found on this
 * object or above it. Leave events only log.
 */
using UnityEngine;
//回收箱碰撞器
public class DiscardHitBoxCollider : HitBoxCollider {
	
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
				GetComponentInParent<PlayerControl>().HitSkillCardBox(cardId);
				break;
			}
		}
	}
}
