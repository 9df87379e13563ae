using UnityEngine;

/// <summary>
/// Tween the graphic's alpha.
/// </summary>
[AddComponentMenu("NGUI/Tween/Tween Position")]
public class TweenAlpha : UITweener
{

    public float from;
    public float to;

    UnityEngine.UI.Graphic mGraphic;


    /// <summary>
    /// Cached Graphic.
    /// </summary>

    public UnityEngine.UI.Graphic cachedAlpha { get { if (mGraphic == null) mGraphic = GetComponent<UnityEngine.UI.Graphic>(); return mGraphic; } }
    /// <summary>
    /// Kept as an alias of value.
    /// </summary>
    [System.Obsolete("Use 'value' instead")]
    public float alpha { get { return this.value; } set { this.value = value; } }

    /// <summary>
    /// Tween's current value.
    /// </summary>

    public float value
    {
        get { return cachedAlpha.color.a; }
        // cachedAlpha on the left is evaluated first, which fills mGraphic before the right side
        // reads it.
        set { cachedAlpha.color = new Color(mGraphic.color.r, mGraphic.color.g, mGraphic.color.b, value); }
    }

    void Awake()
    {
    }

    /// <summary>
    /// Tween the value.
    /// </summary>

    protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

    /// <summary>
    /// Start the tweening operation.
    /// </summary>

    public void StartToChange()
    {
        if (gameObject == null) return;
        // Begin<TweenAlpha> comes from UITweener. This instance's from and to are copied onto the
        // tween it returns.
        TweenAlpha tw = Begin<TweenAlpha>(gameObject, this.duration);
        tw.from = this.from;
        tw.to = this.to;
        // A zero or negative duration jumps straight to the end value and disables the tween.
        if (duration <= 0f)
        {
            tw.Sample(1f, true);
            tw.enabled = false;
        }
    }

    /// <summary>
    /// Start the tweening operation.
    /// </summary>

    static public TweenAlpha Begin(GameObject go, float duration, float alpha)
    {

        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        // The fade starts from the graphic's current alpha, so it continues from wherever it is.
        comp.from = comp.value;
        comp.to = alpha;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }

    /// <summary>
    /// Set the 'from' value to the current one.
    /// </summary>

    [ContextMenu("Set 'From' to current value")]
    public override void SetStartToCurrentValue() { from = value; }

    /// <summary>
    /// Set the 'to' value to the current one.
    /// </summary>

    [ContextMenu("Set 'To' to current value")]
    public override void SetEndToCurrentValue() { to = value; }

    /// <summary>
    /// Set the current value to 'from'.
    /// </summary>
    [ContextMenu("Assume value of 'From'")]
    void SetCurrentValueToStart() { value = from; }

    /// <summary>
    /// Set the current value to 'to'.
    /// </summary>
    [ContextMenu("Assume value of 'To'")]
    void SetCurrentValueToEnd() { value = to; }
}
