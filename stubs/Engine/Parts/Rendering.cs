// Stand-in for Unity's renderers, materials, TextMesh and ParticleSystem: they hold what the code sets; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
    }
}

namespace UnityEngine
{
    public class Material : Object
    {
        // Properties a default shader has, plus any the code sets.
        readonly Dictionary<string, object> props = new Dictionary<string, object> { { "_Color", null }, { "_MainTex", null } };

        internal Material() : this("Material") { }

        internal Material(string materialName)
        {
            name = materialName;
        }

        internal Material(Material source)
        {
            name = source.name;
            props = new Dictionary<string, object>(source.props);
            renderQueue = source.renderQueue;
        }

        public int renderQueue { get; set; } = 2000;

        public bool HasProperty(string propertyName) { return props.ContainsKey(propertyName); }

        public void SetColor(string propertyName, Color color) { props[propertyName] = color; }

        public void SetTextureOffset(string propertyName, Vector2 offset) { props[propertyName + "_ST"] = offset; }

        public Vector2 mainTextureOffset
        {
            get { object o; return props.TryGetValue("_MainTex_ST", out o) && o is Vector2 ? (Vector2)o : Vector2.zero; }
            set { props["_MainTex_ST"] = value; }
        }
    }

    public class Renderer : Component
    {
        Material m_Shared;
        [System.NonSerialized] Material m_Instance; // a clone makes its own copy on first read

        public bool enabled { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; }

        public Material sharedMaterial
        {
            // An unset shared material is made here as "Default-Material"; in Unity a renderer
            // with no material assigned gives null.
            get { return m_Shared ?? (m_Shared = new Material("Default-Material")); }
            set { m_Shared = value; m_Instance = null; }
        }

        // As in Unity, the first read gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new Material(sharedMaterial);
                    m_Instance.name = sharedMaterial.name + " (Instance)";
                    m_Shared = m_Instance;
                }
                return m_Instance;
            }
            set { m_Shared = value; m_Instance = null; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Both are empty: no particles are emitted or tracked, whereas Unity's Play and Stop start
        /// and stop the system's emission.
        /// </summary>
        public void Play() { }
        public void Stop() { }
    }
}
