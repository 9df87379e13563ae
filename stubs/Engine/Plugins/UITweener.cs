// Stand-in for the UI kit's UITweener base: moves factor 0→1 over duration seconds and samples the subclass each frame.
using System;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear }

    public Method method = Method.Linear;
    public float duration = 1f;
    public Action onChange;
    public Action onFinished;

    float mFactor;

    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.enabled = true;
        return comp;
    }

    public void PlayForward()
    {
        enabled = true;
    }

    void Update()
    {
        mFactor = duration > 0f ? Mathf.Clamp01(mFactor + Time.deltaTime / duration) : 1f;
        bool finished = mFactor >= 1f;
        Sample(mFactor, finished);
        if (!finished) return;
        enabled = false;
        if (onFinished != null) onFinished();
    }

    public void Sample(float factor, bool isFinished)
    {
        // Method.Linear: the eased factor is the factor.
        OnUpdate(Mathf.Clamp01(factor), isFinished);
        if (onChange != null) onChange();
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    public virtual void SetStartToCurrentValue() { }

    public virtual void SetEndToCurrentValue() { }
}
