/*
 * Bobs the object up and down in local space on a sine wave. Its local x and z are set to zero
 * every frame.
 */
using UnityEngine;

public class UpDownLoop : MonoBehaviour
{
    public float heightMin = 0;
    public float heightMax = 1;
    public float speed = 1.5f;

    float radian;
    Transform trans;
    BMath.KB kb;

    void Awake()
    {
        trans = transform;
        // Built only in Awake, so later changes to heightMin or heightMax have no effect.
        kb = new BMath.KB(-1, heightMin, 1, heightMax);
    }

    void Update()
    {
        radian += speed * Time.deltaTime;
        Vector3 pos = new Vector3(0, kb.k * Mathf.Sin(radian) + kb.b, 0);
        trans.localPosition = pos;
    }
}
