using UnityEngine;
using Vuforia;

/// <summary>
/// On the cloud image target prefab: receives the search result that MyCloudRecoEventHandler sends
/// to each new target.
/// </summary>
public class CloudTargetResult : MonoBehaviour
{
    public TargetFinder.TargetSearchResult searchResult;

    void SetTargetSearchResult(TargetFinder.TargetSearchResult targetSearchResult)
    {
        searchResult = targetSearchResult;
        Debug.Log("Cloud target " + targetSearchResult.TargetName + " MetaData: " + targetSearchResult.MetaData);
    }
}
