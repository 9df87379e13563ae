/*
 * Closes the rules dialog by destroying its own object when Close is called.
 */
using UnityEngine;

public class DialogPrizeDrawRule : MonoBehaviour {

	public void Close()
    {
        Destroy(gameObject);
    }
}
