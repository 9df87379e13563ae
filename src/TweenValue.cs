/*
 * Tweens a plain float through UITweener. Each update sets value to a linear blend of from and to
 * using the tweener's factor, and callers read value. StartToChange and Begin start the tween on a
 * GameObject, and jump straight to the end value when duration is zero or less.
 */
using UnityEngine;
using UnityEngine.Events;

public class TweenValue : UITweener
{
	public float from;
	public float to;

	private float _current;

	public float value
	{
		get { return _current; }
		set {  _current = value; }
	}

	protected override void OnUpdate (float factor, bool isFinished)
	{
		// Example: from 0, to 1000 and factor 0.25 give 0 × 0.75 + 1000 × 0.25 = 250.
		value = from * (1f - factor) + to * factor;
	}
	
	public void StartToChange()
	{
		if (this.gameObject == null) return;
		TweenValue tween = UITweener.Begin<TweenValue> (this.gameObject, duration);
		tween.from = from;
		tween.to = to;
		if (duration <= 0f)
		{
			tween.Sample(1f, true);
			tween.enabled = false;
		}
	}

	static public TweenValue Begin (GameObject go, float duration, float to)
	{
		TweenValue comp = UITweener.Begin<TweenValue> (go, duration);
		// Starts from the value the component holds now, so a running tween carries on toward the
		// new target without a jump.
		comp.from = comp.value;
		comp.to = to;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}

	[ContextMenu("Set 'From' to current value")]
	override public void SetStartToCurrentValue () { from = value; }

	[ContextMenu("Set 'To' to current value")]
	override public void SetEndToCurrentValue () { to = value; }

	[ContextMenu("Assume value of 'From'")]
	void SetCurrentValueToStart () { value = from; }

	[ContextMenu("Assume value of 'To'")]
	void SetCurrentValueToEnd () { value = to; }
}
