// Stand-in for the FPS kit's vp_Timer: runs a callback once after a delay of scaled game time, on the frame loop.
using System.Collections.Generic;
using UnityEngine;

public class vp_Timer : MonoBehaviour
{
    public delegate void Callback();

    public class Handle { }

    static vp_Timer mDriver;

    [System.NonSerialized] readonly List<KeyValuePair<float, Callback>> mPending = new List<KeyValuePair<float, Callback>>();

    public static void In(float delay, Callback callback, Handle timerHandle = null)
    {
        if (!mDriver)
        {
            GameObject go = new GameObject("vp_Timer");
            DontDestroyOnLoad(go);
            mDriver = go.AddComponent<vp_Timer>();
        }
        mDriver.mPending.Add(new KeyValuePair<float, Callback>(Time.time + delay, callback));
    }

    void Update()
    {
        List<KeyValuePair<float, Callback>> due = mPending.FindAll(p => p.Key <= Time.time);
        if (due.Count == 0) return;
        mPending.RemoveAll(p => p.Key <= Time.time);
        foreach (KeyValuePair<float, Callback> p in due) p.Value();
    }
}
