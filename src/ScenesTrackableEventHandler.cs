/*
 * Detects which scene field a scene card is placed on. While _positionCheck is set and the card is
 * TRACKED, each frame casts a ray from the Vuforia camera through the card onto the "SCENEFIELD"
 * layer. The first collider that carries a SceneHitBoxCollider gets OnHit with _cardId, and
 * checking then stops. Found and lost hooks are empty, so only callbacks registered through the
 * base react to tracking changes.
 */
using UnityEngine;
using Vuforia;

public class ScenesTrackableEventHandler : CommonTrackableEventHandler
{
    private TrackableBehaviour _mTrackableBehaviour;
    public Collider _hit_boxCollider;
    public bool _positionCheck;
    public GameObject scenePrefab;
    public int _cardId;

    /// <summary>
    /// Used only as the raycast layer name; unlike the other card handlers, the dispatched
    /// component type does not depend on it.
    /// </summary>
    public string _checkLayerName = "SCENEFIELD";

    protected override void RegisterTrackableEventHandler()
    {
        _mTrackableBehaviour = GetComponent<ImageTargetBehaviour>();
        if (_mTrackableBehaviour)
        {
            _mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }
    }

    public override void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
    {
        base.OnTrackableStateChanged(previousStatus, newStatus);
    }

    void Update()
    {
        if (_positionCheck && _mTrackableBehaviour.CurrentStatus == TrackableBehaviour.Status.TRACKED)
        {
            VuforiaBehaviour _VuforiaBehaviour = VuforiaBehaviour.Instance;
            // The ray has infinite length along the camera-to-card direction, so a field collider
            // behind the card is reached.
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
        // Logged on every call, which is every frame with a ray hit until a scene hit box is
        // found.
        Debug.Log("发送射线检测场景卡");
        if (hit_colloder)
        {
            SceneHitBoxCollider h = hit_colloder.GetComponent<SceneHitBoxCollider>();
            if (h)
            {
                h.BoxColliderEvent(CommonTrackableEventHandler.HitState.OnHit, _cardId);
                // Clearing _positionCheck ends the per-frame raycast after one successful report;
                // another hit needs the flag set again from outside.
                _positionCheck = false;
            }
        }
       
       
    }

    protected override void TrackingFound()
    {
    }

    protected override void TrackingLost()
    {
    }
}
