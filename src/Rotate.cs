/*
 * Spins the object every frame by velocity, in degrees per second about each axis.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    public Vector3 velocity;

    Transform trans;

    void Awake()
    {
        trans = transform;
    }

    void Update()
    {
        trans.Rotate(velocity * Time.deltaTime);
    }
}
