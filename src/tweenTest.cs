using UnityEngine;

public class tweenTest : MonoBehaviour {

	public float num;
	public float time;

	// Use this for initialization
	void Start () {
		var tween = GetComponent<TweenValue>();
		tween.method = UITweener.Method.Linear;
		tween.from = num;
		tween.to = 1000;
		tween.duration = 10;
		tween.PlayForward();
	}
	
	// Update is called once per frame
	void Update () {
		// The tweener disables itself when it finishes, so num and time stop updating after about
		// 10 seconds.
		if (GetComponent<TweenValue> ().enabled) {
			time += Time.deltaTime;
			num = GetComponent<TweenValue> ().value;
		}
	}
}
