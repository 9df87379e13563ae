/*
 * Gives every renderer under this object a render queue of renderQueue plus its index, so the
 * order found in the hierarchy decides the draw order. For example, 3000, 3001, 3002. It runs in
 * Awake in edit mode as well as play mode.
 */
using UnityEngine;

[AddComponentMenu("Rendering/SetRenderQueue")]
[ExecuteInEditMode]
public class SetRenderQueue : MonoBehaviour {

    public int renderQueue = 3000;

	void Awake () {
        SetQueue();
    }

    private void SetQueue()
    {
        Renderer[] renders = GetComponentsInChildren<Renderer>();

        for (var i = 0; i < renders.Length; ++i)
        {
            if (!renders[i])
            {
                Debug.LogError(gameObject.name + " Renderer索引 " + i + " 为空");
                continue;
            }

            // In play mode the per-renderer material instance is changed. In edit mode the shared
            // material asset is changed, which affects every object that uses it.
            if (Application.isPlaying)
            {
                if (renders[i].material)
                {
                    renders[i].material.renderQueue = renderQueue + i;
                }
                else
                {
                    Debug.LogError(gameObject.name + " Renderer 索引 " + i + " Material 为空");
                }
            }
            else
            {
                if (renders[i].sharedMaterial)
                {
                    renders[i].sharedMaterial.renderQueue = renderQueue + i;
                }
                else
                {
                    Debug.LogError(gameObject.name + " Renderer索引 " + i + " SharedMaterial 为空");
                }
            }
        }
    }
}
