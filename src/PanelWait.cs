/*
 * Keeps at most one wait overlay alive in a static field. Show creates it if needed and places it
 * under a Canvas, and Hide destroys it.
 */
using UnityEngine;

public class PanelWait : MonoBehaviour
{
    static GameObject go;
    internal static void Show()
    {
        if (!go)
        {
            go = Instantiate(Resources.Load("Prefabs/UI/PanelWait"), Vector3.zero, Quaternion.identity) as GameObject;
        }
        // Runs even when the overlay already exists, so it is reattached to the Canvas found now.
        go.transform.SetParent(FindObjectOfType<Canvas>().transform, false);
    }

    internal static void Hide()
    {
        if (go)
        {
            Destroy(go);
            go = null;
        }
    }

    /// <summary>
    /// Unity's object-to-bool conversion makes this false once the overlay has been destroyed.
    /// </summary>
    internal static bool IsShowwing { get { return go; } }
}
