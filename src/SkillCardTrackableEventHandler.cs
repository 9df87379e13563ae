/*
 * Detects which field a skill card is held over. While _positionCheck is set and the card is
 * TRACKED, each frame casts a ray from the Vuforia camera through the card onto the layer named by
 * _checkLayerName. CheckRaycast sends OnHit with _cardID to a SkillHitBoxCollider or
 * DiscardHitBoxCollider, depending on that name, and remembers the collider so one field is
 * reported once.
 */
using UnityEngine;
using Vuforia;

public class SkillCardTrackableEventHandler : CommonTrackableEventHandler
{
    private TrackableBehaviour _mTrackableBehaviour;
    /// <summary>
    /// Collider that last received OnHit; each new hit is compared against it to suppress repeats.
    /// </summary>
    public Collider _hit_boxCollider;
    public bool _positionCheck;
    public int _cardID;

    /// <summary>
    /// Picks both the raycast layer and the receiving component: "SKILLFIELD" targets
    /// SkillHitBoxCollider and "DISCARDFIELD" targets DiscardHitBoxCollider. Any other name sends
    /// nothing, though the hit collider is still remembered.
    /// </summary>
    public string _checkLayerName = "SKILLFIELD";

    protected override void RegisterTrackableEventHandler()
    {
        _mTrackableBehaviour = GetComponent<ImageTargetBehaviour>();
        if (_mTrackableBehaviour)
        {
            _mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }
    }

    void Update()
    {
        if (_positionCheck && _mTrackableBehaviour.CurrentStatus == TrackableBehaviour.Status.TRACKED)
        {
            VuforiaBehaviour _VuforiaBehaviour = VuforiaBehaviour.Instance;
            Vector3 direction = _mTrackableBehaviour.transform.position - _VuforiaBehaviour.transform.position;
            Debug.DrawRay(_VuforiaBehaviour.transform.position, direction, Color.green);
            RaycastHit hit;
            // The mask is a single bit for the named layer, so only colliders on that layer can be
            // hit.
            if (Physics.Raycast(_VuforiaBehaviour.transform.position, direction, out hit, float.PositiveInfinity, 1 << LayerMask.NameToLayer(_checkLayerName)))
            {
                CheckRaycast(hit.collider);
            }
        }
    }

    void CheckRaycast(Collider hit_colloder)
    {
        // Repeat hit on the collider already reported: return without sending anything.
        if (_hit_boxCollider != null && _hit_boxCollider == hit_colloder)
        {
            return;
        }

        if (hit_colloder == null)
        {
            _hit_boxCollider = hit_colloder;
            return;
        }

        // Example: the card moves from skill field A to skill field B, so B's SkillHitBoxCollider
        // gets OnHit once, B is stored, and later frames over B stop at the first check.
        if (_hit_boxCollider != hit_colloder)
        {
            if (hit_colloder != null)
            {
                if (_checkLayerName == "SKILLFIELD")
                {
                    SkillHitBoxCollider h = hit_colloder.GetComponent<SkillHitBoxCollider>();
                    if (h) h.BoxColliderEvent(CommonTrackableEventHandler.HitState.OnHit, _cardID);
                }
                else if (_checkLayerName == "DISCARDFIELD")
                {
                    DiscardHitBoxCollider h = hit_colloder.GetComponent<DiscardHitBoxCollider>();
                    if (h) h.BoxColliderEvent(CommonTrackableEventHandler.HitState.OnHit, _cardID);
                }
            }
        }
        else if (hit_colloder != null)
        {
            if (_checkLayerName == "SKILLFIELD")
            {
                SkillHitBoxCollider h = hit_colloder.GetComponent<SkillHitBoxCollider>();
                if (h) h.BoxColliderEvent(CommonTrackableEventHandler.HitState.OnHit, _cardID);
            }
            else if (_checkLayerName == "DISCARDFIELD")
            {
                DiscardHitBoxCollider h = hit_colloder.GetComponent<DiscardHitBoxCollider>();
                if (h) h.BoxColliderEvent(CommonTrackableEventHandler.HitState.OnHit, _cardID);
            }
        }

        // Stored after dispatch, so the next call compares against this collider.
        _hit_boxCollider = hit_colloder;
    }

}
