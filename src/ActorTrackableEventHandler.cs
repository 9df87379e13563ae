/*
 * Detects which field an actor card is held over. While _positionCheck is set and the card is
 * TRACKED, each frame casts a ray from the Vuforia camera through the card onto the layer named by
 * _checkLayerName. CheckRaycast then sends OnHit with _cardId to the field's hit box component,
 * and remembers the collider so one field is reported once.
 */
using UnityEngine;
using Vuforia;

public class ActorTrackableEventHandler : CommonTrackableEventHandler
{
    private TrackableBehaviour _mTrackableBehaviour;
    /// <summary>
    /// Collider that last received OnHit; each new hit is compared against it to suppress repeats.
    /// </summary>
    public Collider _hit_boxCollider;
    public bool _positionCheck;
    public int _cardId;

    /// <summary>
    /// Chooses both the physics layer to raycast against and the hit box type that gets the event;
    /// "ACTORFIELD" and "SUREFIELD" are the only values that dispatch.
    /// </summary>
    public string _checkLayerName = "ACTORFIELD";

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
            // Camera-to-card vector; the ray has infinite length, so it passes the card and
            // reaches field colliders beyond it.
            Vector3 direction = _mTrackableBehaviour.transform.position - _VuforiaBehaviour.transform.position;
            Debug.DrawRay(_VuforiaBehaviour.transform.position, direction, Color.green);
            RaycastHit hit;
            if (Physics.Raycast(_VuforiaBehaviour.transform.position, direction, out hit, float.PositiveInfinity, 1 << LayerMask.NameToLayer(_checkLayerName)))
            {
                CheckRaycast(hit.collider);
            }
        }
    }

    void CheckRaycast(Collider hit_colloder)
    {
        // Same non-null collider as last time: already reported, so nothing is sent again.
        if (_hit_boxCollider != null && _hit_boxCollider == hit_colloder)
        {
            return;
        }

        if (hit_colloder == null)
        {
            _hit_boxCollider = hit_colloder;
            return;
        }

        // Example: moving the card from field A to field B sends OnHit once to B's component,
        // stores B, and later frames over B return at the first check.
        if (_hit_boxCollider != hit_colloder)
        {
            if (hit_colloder != null)
            {
                if (_checkLayerName == "ACTORFIELD")
                {
                    ActorHitBoxCollider h = hit_colloder.GetComponent<ActorHitBoxCollider>();
                    if (h) h.BoxColliderEvent(CommonTrackableEventHandler.HitState.OnHit, _cardId);
                }
                else if (_checkLayerName == "SUREFIELD")
                {
                    SureHitBoxCollider h = hit_colloder.GetComponent<SureHitBoxCollider>();
                    if (h) h.BoxColliderEvent(CommonTrackableEventHandler.HitState.OnHit, _cardId);
                }
            }
        }
        else if (_checkLayerName == "ACTORFIELD")
        {
            ActorHitBoxCollider h = hit_colloder.GetComponent<ActorHitBoxCollider>();
            if (h) h.BoxColliderEvent(CommonTrackableEventHandler.HitState.OnHit, _cardId);
        }
        else if (_checkLayerName == "SUREFIELD")
        {
            SureHitBoxCollider h = hit_colloder.GetComponent<SureHitBoxCollider>();
            if (h) h.BoxColliderEvent(CommonTrackableEventHandler.HitState.OnHit, _cardId);
        }

        _hit_boxCollider = hit_colloder;
    }
}
