/*
 * A tap-to-dismiss message box: Show activates it with new text, and the first left click or tap
 * while it is active hides it and calls OnDialogClose.
 */
using UnityEngine;

namespace Activate
{
	public class Dialog : MonoBehaviour 
	{
		public UnityEngine.UI.Text text;

		internal System.Action OnDialogClose;

		// Use this for initialization
		void Start () 
		{
			gameObject.SetActive (false);
		}

		public void Show(string content)
		{
			gameObject.SetActive (true);
			text.text = content;
		}
		
		// Update is called once per frame
		void Update () {
			if (Input.GetMouseButtonDown (0))
			{
				Close();
			}
		}

		void Close()
		{
			gameObject.SetActive (false);
			if (OnDialogClose != null) {
				OnDialogClose();
			}
		}
	}
}
