/*
 * Pulses the object's uniform local scale between minScale and maxScale on a sine wave. At speed 5
 * one full cycle takes about 1.26 seconds.
 */
using UnityEngine;

public class ScaleLoop : MonoBehaviour
{
    public float minScale = 0.9f;
    public float maxScale = 1.1f;
    public float speed = 5;

    Transform trans;
    float scale;
    float radian;

    void Awake()
    {
        trans = transform;
    }

    void Update()
    {
        radian += speed * Time.deltaTime;
        scale = minScale + (Mathf.Sin(radian) * 0.5f + 0.5f) * (maxScale - minScale);
        trans.localScale = new Vector3(scale, scale, scale); 
    }
}
