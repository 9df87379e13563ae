/*
 * Flashes an outline on every renderer under this object and fades it out. ShowOutline stores the
 * colour and sets the alpha to full. Update then lowers the alpha and writes it to each material
 * that has an _OutlineColor property, until it reaches zero.
 */
using UnityEngine;

public class OutlineController : MonoBehaviour
{
    Material[] materials;
    float outlineAlpha;
    Color outlineColor;

    void Awake()
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        materials = new Material[renderers.Length];
        for (int i = 0; i < materials.Length; i++)
        { 
            renderers[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;//阴影模式--关闭
            renderers[i].receiveShadows = false; //阴影接收--关闭
            // Renderer.material gives each renderer its own material instance, so outline changes
            // here do not reach other objects that share the asset.
            materials[i] = renderers[i].material;
        }
        SetOutlineAlpha(0);
    }
	
	void Update ()
    {
        if (outlineAlpha > 0)
        {
            // The alpha drops by one per second, so a full flash fades out in about one second;
            // the clamp keeps the last value written at exactly zero.
            outlineAlpha -= Time.deltaTime;
            if (outlineAlpha < 0)
            {
                outlineAlpha = 0;
            }
            SetOutlineAlpha(outlineAlpha);
        }
    }

    /// <summary>
    /// Nothing is drawn here; the next Update sees the alpha above zero and writes the new colour.
    /// </summary>
    public void ShowOutline(Color color)
    {
        outlineAlpha = 1;
        outlineColor = color;
    }

    void SetOutlineAlpha(float alpha)
    {
        for (int i = 0; i < materials.Length; i++)
        {
            Material mat = materials[i];            
            outlineColor.a = alpha;
            if (mat.HasProperty("_OutlineColor"))
            {
                mat.SetColor("_OutlineColor", outlineColor);
            }
        }
    }
}
