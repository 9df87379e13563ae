/*
 * Destroys its own game object delay seconds after the component starts.
 */
using UnityEngine;

public class DestroyDelay : MonoBehaviour
{
	public float delay;

	private void Start()
	{
		Destroy(gameObject, delay);
	}
}
