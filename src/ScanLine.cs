/*
 * Moves its object down at speed units per second and, once it drops below minY, jumps it back to
 * maxY with x and z zeroed. The defaults give a three-second sweep.
 */
using UnityEngine;

public class ScanLine : MonoBehaviour {

    private Transform trans;

    public float maxY = 450;
    public float minY = -450;

    public float speed = 300;

    void Awake()
    {
        trans = transform;
    }

    void Update()
    {
        trans.localPosition -= new Vector3(0, speed * Time.deltaTime, 0);

        if (trans.localPosition.y < minY)
        {
            trans.localPosition = new Vector3(0, maxY, 0);
        }
    }
}
