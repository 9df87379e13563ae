using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

using Vuforia;
#if UNITY_EDITOR
using UnityEditor;
#endif



public class BVideoPlayer : MonoBehaviour
{
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
