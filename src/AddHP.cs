using UnityEngine;

/// <summary>
/// Floating heal number: "+value" one up-step above pos, gone after a second.
/// </summary>
public static class AddHP
{
    public static void Add(Vector3 pos, Vector3 up, int value)
    {
        GameObject go = new GameObject("AddHP");
        go.transform.position = pos + up;
        go.AddComponent<TextMesh>().text = "+" + value;
        Object.Destroy(go, 1f);
    }
}
