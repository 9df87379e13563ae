/*
 * Eases a transform's rotation toward a target with Slerp each frame, then snaps it exactly onto
 * the target and fires a callback. RotateLerp stores the target, speed and space and enables the
 * component so Update runs. Update disables it on arrival.
 */
using UnityEngine;
public class RotateLerpUpdate : MonoBehaviour
{
    public BTween.EndHandler EndEvent; 

    private Quaternion toRotation;
    private Transform trans;
    private bool useWorldPos;
    private float speed;

    void OnDestroy()
    {
        EndEvent = null;
    }

    void Awake()
    {
        trans = transform;
    }
    // Update is called once per frame
    void Update()
    {
        Quaternion rotation = useWorldPos ? trans.rotation : trans.localRotation;
        // The factor is speed*deltaTime, so each frame covers a fixed share of the remaining gap;
        // speed 5 at 0.02s closes 10% per frame.
        rotation = Quaternion.Slerp(rotation, toRotation, speed * Time.deltaTime);
        if (useWorldPos)
            trans.rotation = rotation;
        else
            trans.localRotation = rotation;
        // The 0.1-degree threshold ends an approach that otherwise only narrows the gap.
        if (Quaternion.Angle(rotation, toRotation) <= 0.1f)
        {
            if (useWorldPos)
                trans.rotation = toRotation;
            else
                trans.localRotation = toRotation;
            enabled = false;
            if (null != EndEvent)
                EndEvent();
        }
    }

    public void RotateLerp(Quaternion toRotation, float speed, bool useWorldPos, BTween.EndHandler endEvent)
    {
        this.toRotation = toRotation;
        this.speed = speed;
        this.useWorldPos = useWorldPos;
        // Zero or negative speed applies the target at once; endEvent is neither stored nor
        // called.
        if (speed <= 0)
        {
            if (useWorldPos)
                transform.rotation = toRotation;
            else
                transform.localRotation = toRotation;
            return;
        }
        enabled = true;
        EndEvent = endEvent;

    }

    public void StopRotateLerp()
    {
        enabled = false;
    }
}
