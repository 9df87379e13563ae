/*
 * Handles Vuforia cloud recognition for the scene. On Start it registers with the sibling
 * CloudRecoBehaviour, and once the target finder reports it is initialised, it caches the object
 * tracker. Each search result whose id differs from the last one spawns a copy of
 * imageTargetPrefab, passes it the result and hands it to the tracker. Resuming a scan clears the
 * tracked targets and the remembered id. Failures are logged; a missing network at init reloads
 * the scene, and poor frame quality pauses recognition for a second.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Vuforia;

public class MyCloudRecoEventHandler : MonoBehaviour, ICloudRecoEventHandler
{
    public GameObject imageTargetPrefab;

    // Cloud Reco Behaviour reference to register event handler and stop CloudReco scanning when needed
    private CloudRecoBehaviour myCloudRecoBehaviour;

    // object tracker reference
    private ObjectTracker myObjectTracker;

    /// <summary>
    /// Holds only the most recent id, so duplicates are caught only when they repeat back to back:
    /// results A, A, B, A create targets for A, B and A again.
    /// </summary>
    private string currRecoTargetId = string.Empty;

    private string currSceneName;

    void Start()
    {
        // Stored at Start so RestartApp reloads the scene this handler was in.
        currSceneName = SceneManager.GetActiveScene().name;

        // Register as event handler for cloud reco
        myCloudRecoBehaviour = GetComponent<CloudRecoBehaviour>();
        myCloudRecoBehaviour.RegisterEventHandler(this);
    }

    #region ICloudRecoEventHandler_METHODS

    /// <summary>
    /// called when TargetFinder has been initialized successfully
    /// </summary>
    public void OnInitialized()
    {
        Debug.Log("Cloud Reco initialized");

        // Until this runs, myObjectTracker is null, and search results and scan-state changes are
        // only logged.
        myObjectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
    }

    public void OnInitError(Vuforia.TargetFinder.InitState initError)
    {
        // Every init error is logged here first. The switch adds detail only for
        // service-unavailable and no-network.
        Debug.Log("Cloud Reco initialization error: " + initError.ToString());

        switch (initError)
        {
            case Vuforia.TargetFinder.InitState.INIT_ERROR_SERVICE_NOT_AVAILABLE:
                Debug.LogError("Service Unavailable >>>>>> Failed to initialize app because the service is not available.");
                break;

            case Vuforia.TargetFinder.InitState.INIT_ERROR_NO_NETWORK_CONNECTION:
                Debug.LogError("Network Unavailable >>>>>> Please check your internet connection and try again.");

                // Only the no-network init error reloads the scene; other init errors are just
                // logged.
                RestartApp();
                break;
        }
    }

    /// <summary>
    /// error called when TargetFinder update goes wrong
    /// </summary>
    public void OnUpdateError(Vuforia.TargetFinder.UpdateState updateError)
    {
        Debug.Log("Cloud Reco update error: " + updateError.ToString());

        switch (updateError)
        {
            case Vuforia.TargetFinder.UpdateState.UPDATE_ERROR_REQUEST_TIMEOUT:
                Debug.LogError("Request Timeout >>>>>> The network request has timed out, please check your internet connection and try again.");
                break;

            case Vuforia.TargetFinder.UpdateState.UPDATE_ERROR_TIMESTAMP_OUT_OF_RANGE:
                Debug.LogError("Clock Sync Error >>>>>> Please update the date and time and try again.");
                break;

            case Vuforia.TargetFinder.UpdateState.UPDATE_ERROR_UPDATE_SDK:
                Debug.LogError("Unsupported Version >>>>>> The application is using an unsupported version of Vuforia.");
                break;

            case Vuforia.TargetFinder.UpdateState.UPDATE_ERROR_BAD_FRAME_QUALITY:
                // Bad frame quality is not logged as an error; instead, recognition is turned off
                // and back on through RestartCloudReco.
                StartCoroutine(RestartCloudReco());

                break;

            case Vuforia.TargetFinder.UpdateState.UPDATE_ERROR_SERVICE_NOT_AVAILABLE:
                Debug.LogError("Service Unavailable >>>>>> The service is unavailable, please try again later.");
                break;

            case Vuforia.TargetFinder.UpdateState.UPDATE_ERROR_NO_NETWORK_CONNECTION:
                Debug.LogError("Network Unavailable >>>>>> Please check your internet connection and try again.");
                break;

            case Vuforia.TargetFinder.UpdateState.UPDATE_ERROR_PROJECT_SUSPENDED:
                Debug.LogError("Authorization Error >>>>>> The cloud recognition service has been suspended.");
                break;

            case Vuforia.TargetFinder.UpdateState.UPDATE_ERROR_AUTHORIZATION_FAILED:
                Debug.LogError("Authorization Error >>>>>> The cloud recognition service access keys are incorrect or have expired.");
                break;
        }

    }

    /// <summary>
    /// when we find a new Target (may be called more than once for the same target)
    /// </summary>
    public void OnNewSearchResult(TargetFinder.TargetSearchResult targetSearchResult)
    {
        Debug.Log("================================================");
        Debug.Log("TargetName: " + targetSearchResult.TargetName);
        Debug.Log("MetaData: " + targetSearchResult.MetaData);
        Debug.Log("UniqueTargetId: " + targetSearchResult.UniqueTargetId);
        Debug.Log("------------------------------------------------");

        // if mObjectTracker not null
        if (myObjectTracker != null)
        {
            // Check if this is a result we are currently showing
            if (!currRecoTargetId.Equals(targetSearchResult.UniqueTargetId))
            {
                // The id is recorded before the target is created, so a repeated callback for the
                // same result does not spawn a second clone.
                currRecoTargetId = targetSearchResult.UniqueTargetId;

                CreateNewTarget(myObjectTracker, targetSearchResult);
            }
        }
        else
        {
            Debug.Log("OnStateChanged >>>>>>>>> mObjectTracker is Null");
        }
    }

    private void CreateNewTarget(ObjectTracker objectTracker, TargetFinder.TargetSearchResult targetSearchResult)
    {
        // SendMessage reaches every component on the clone's GameObject that has a
        // SetTargetSearchResult method. EnableTracking then registers the clone with the target
        // finder as the tracked object for this result.
        GameObject imageTargetClone = Object.Instantiate<GameObject>(imageTargetPrefab);

        // Send data to Cloned Image target
        imageTargetClone.SendMessage("SetTargetSearchResult", targetSearchResult);

        // Enable Image Target at runtime
        objectTracker.TargetFinder.EnableTracking(targetSearchResult, imageTargetClone);
    }
    #endregion //ICLOUD_RECO_EVENT_HANDLER_METHODS

    /// <summary>
    /// When scanning resumes, all cloud trackables are cleared, and currRecoTargetId with them, so
    /// the same id found again afterwards creates a new target.
    /// </summary>
    public void OnStateChanged(bool scanning)
    {
        // Only a switch to scanning acts; stopping a scan leaves the targets and the id untouched.
        if (scanning)
        {
            if (myObjectTracker != null)
            {
                // Clear all known trackables
                myObjectTracker.TargetFinder.ClearTrackables(false);
                currRecoTargetId = string.Empty;
            }
            else
            {
                Debug.Log("OnStateChanged >>>>>>>>> mObjectTracker is Null");
            }
        }
    }

    void RestartApp()
    {
        // Reloading by name rebuilds the scene's objects, including this handler, so Start runs
        // again and registers again.
        SceneManager.LoadScene(currSceneName);
    }

    IEnumerator RestartCloudReco()
    {
        // Disabling, waiting one second and re-enabling CloudRecoEnabled is the whole restart.
        myCloudRecoBehaviour.CloudRecoEnabled = false;

        yield return new WaitForSeconds(1f);

        myCloudRecoBehaviour.CloudRecoEnabled = true;
    }
}
