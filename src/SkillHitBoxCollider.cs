/*
 * Skill-card collider: OnHit hands the card id to PlayerControl.HitSkillCardBox, the same target
 * the discard box uses. Leave only logs.
 */
using UnityEngine;

public class SkillHitBoxCollider : HitBoxCollider {
	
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
				GetComponentInParent<PlayerControl>().HitSkillCardBox(cardID);
				break;
			}
		}
	}
}
