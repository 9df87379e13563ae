// Stand-in for the trail asset's PCTrailPoint: a point of a trail that moves each update.
using UnityEngine;

public class PCTrailPoint
{
    public Vector3 Position;

    public virtual void Update(float deltaTime)
    {
    }
}
