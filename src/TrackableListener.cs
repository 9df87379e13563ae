/*
 * Displays a 3D model on an image target once its card is activated. Start registers with Vuforia,
 * reads the target's name and finds the scene's UI_ShowManager. On found, the model is loaded by
 * that name the first time and reused afterwards; it is parented to the target and added to the
 * manager's current target list. On lost, it is hidden and removed from that list. Status changes
 * are ignored while the manager is in Photo mode.
 */
using UnityEngine;
using Vuforia;
using Activate;

public class TrackableListener : MonoBehaviour, ITrackableEventHandler
{
    #region PRIVATE_MEMBER_VARIABLES

    private TrackableBehaviour mTrackableBehaviour;
    /// <summary>
    /// Image target name; it serves both as the activation key and as the resource path segment of
    /// the model prefab.
    /// </summary>
    private string _targetName;
    /// <summary>
    /// Model instance created on first detection and kept, with its active state toggled, for later
    /// detections.
    /// </summary>
    private GameObject _actor_obj;
    private UI_ShowManager _uiShowManager;
    #endregion // PRIVATE_MEMBER_VARIABLES



    #region UNITY_MONOBEHAVIOUR_METHODS

    void Start()
    {
        mTrackableBehaviour = GetComponent<TrackableBehaviour>();
        if (mTrackableBehaviour)
        {
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }

        _actor_obj = null;
        // Requires an ImageTargetBehaviour on the same object.
        _targetName = GetComponent<ImageTargetBehaviour>().ImageTarget.Name;
        _uiShowManager = FindObjectOfType<UI_ShowManager>();
    }
    #endregion // UNITY_MONOBEHAVIOUR_METHODS



    #region PUBLIC_METHODS

    /// <summary>
    /// Implementation of the ITrackableEventHandler function called when the
    /// tracking state changes.
    /// </summary>
    public void OnTrackableStateChanged(
                                    TrackableBehaviour.Status previousStatus,
                                    TrackableBehaviour.Status newStatus)
    {
        // In Photo mode, found and lost are both skipped, so the model keeps whatever visibility
        // it had.
        if (_uiShowManager && _uiShowManager._currenModel == UI_ShowManager.Model.Photo)
        {
            return;
        }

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

    internal virtual void OnTrackingFound()
    {
        Debug.Log("Trackable found _name=" + _targetName);

        // An unactivated card shows an alert and stops here, so no model appears.
        if (!ActivateManager.Instance.IsActived(_targetName))//判断是否激活
        {
            DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "该卡片未激活\n请到激活系统激活该卡片！");
            return;
        }

        if (_uiShowManager)
        {
            // Clears the manager's objects before showing this target's model.
            _uiShowManager.ClearObj();
        }

        if (!_actor_obj)
        {
            // Loaded from Resources at "Prefabs/Show/Actor/" plus the target name; the touch scale
            // and rotate components are added once here, disabled.
            _actor_obj = Instantiate(Resources.Load("Prefabs/Show/Actor/" + _targetName), Vector3.zero, Quaternion.identity) as GameObject;
            TouchScaleByTwoFingers sizeScript = _actor_obj.AddComponent<TouchScaleByTwoFingers>();
            TouchRotateByOneFinger touchRotate = _actor_obj.AddComponent<TouchRotateByOneFinger>();
            sizeScript.canRotate = false;
            sizeScript.enabled = false;
            touchRotate.autoRotate = false;
            touchRotate.enabled = false;
        }
        else
        {
            _actor_obj.SetActive(true);
        }

        // Local values are set before SetParent with worldPositionStays false, so they become the
        // pose relative to the target: origin, turned 180 degrees about Y, at 0.3 scale.
        _actor_obj.transform.localPosition = Vector3.zero;
        _actor_obj.transform.localRotation = Quaternion.identity;
        // Overwrites the identity rotation set on the line above, so the 180-degree turn is what
        // applies.
        _actor_obj.transform.localRotation = Quaternion.AngleAxis(180,Vector3.up);
        _actor_obj.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
        // Touch scaling and rotation are disabled again on every detection, so a reused model
        // never keeps them enabled.
        _actor_obj.GetComponent<TouchScaleByTwoFingers>().enabled = false;
        _actor_obj.GetComponent<TouchRotateByOneFinger>().enabled = false;
        _actor_obj.transform.SetParent(this.transform, false);

        // The Contains check keeps the model listed once across repeated found events.
        if (_uiShowManager && !_uiShowManager._currenTargets.Contains(_actor_obj))
        {
            _uiShowManager._currenTargets.Add(_actor_obj);
        }
    }

    internal virtual void OnTrackingLost()
    {
        Debug.Log("Trackable lost _name="+ _targetName);
        if (_actor_obj)
        {
            _actor_obj.SetActive(false);
        }

        if (_uiShowManager && _uiShowManager._currenTargets.Contains(_actor_obj))
        {
            // When this model is the only listed target, SetTest is called before the list
            // empties.
            if (_uiShowManager._currenTargets.Count == 1)
            {
                _uiShowManager.SetTest();
            }
            _uiShowManager._currenTargets.Remove(_actor_obj);
        }
    }

    /// <summary>
    /// Hides the model without touching the manager's target list.
    /// </summary>
    internal void HideObj()
    {
        if (_actor_obj)
        {
            _actor_obj.SetActive(false);
        }
    }
    #endregion // PRIVATE_METHODS
}
