/*
 * Walks the camera first-person style. Awake puts it under a new parent with only its yaw, so WASD
 * moves that parent level with the ground. Mouse X turns the parent and Mouse Y tilts the camera
 * locally.
 */
using UnityEngine;

public class CameraWalk : MonoBehaviour {
    private Transform trans = null;
    private Transform parent = null;
    public float speed = 2f;

	// Use this for initialization
	void Awake () {
        trans = transform;

        parent = new GameObject("Camera Parent").transform;
        parent.position = trans.position;
        Vector3 ea = trans.eulerAngles;
        // Clearing pitch and roll keeps Translate on the horizontal plane.
        ea.x = 0;
        ea.z = 0;
        parent.eulerAngles = ea;
        trans.SetParent(parent);
        trans.localPosition = Vector3.zero;
        trans.localEulerAngles = Vector3.zero;


	}
	
	// Update is called once per frame
	void Update () {
        // W wins over S, but forward and sideways moves can combine.
        if (Input.GetKey(KeyCode.W)) {
            parent.Translate(Vector3.forward * speed * Time.deltaTime);
        } else if (Input.GetKey(KeyCode.S)) {
            parent.Translate(Vector3.back * speed * Time.deltaTime);
        }

        if (Input.GetKey(KeyCode.A)) {
            parent.Translate(Vector3.left * speed * Time.deltaTime);
        } else if (Input.GetKey(KeyCode.D)) {
            parent.Translate(Vector3.right * speed * Time.deltaTime);
        }

        Vector3 ea = parent.eulerAngles;
        // Axis value times 100 gives degrees per second.
        ea.y += Input.GetAxis("Mouse X") * 100 * Time.deltaTime;
        parent.eulerAngles = ea;
        ea = trans.localEulerAngles;
        ea.x -= Input.GetAxis("Mouse Y") * 50 * Time.deltaTime;
        trans.localEulerAngles = ea;
	}
}
