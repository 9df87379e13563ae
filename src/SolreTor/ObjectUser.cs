using UnityEngine;

namespace SolreTor
{
    /// <summary>
    /// Skills and buffs are plain classes that create and destroy effects as a MonoBehaviour would.
    /// </summary>
    public abstract class ObjectUser
    {
        protected static T Instantiate<T>(T original) where T : Object
        {
            return Object.Instantiate(original);
        }

        protected static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Object.Instantiate(original, position, rotation);
        }

        protected static void Destroy(Object obj, float t = 0f)
        {
            Object.Destroy(obj, t);
        }
    }
}
