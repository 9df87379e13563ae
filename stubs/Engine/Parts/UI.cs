// Stand-in for Unity's UnityEngine.UI components: they hold their values and fire their events; nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    // Not abstract here, so a placeholder object asked for a Graphic can grow one.
    public class Graphic : MonoBehaviour
    {
        static Material s_DefaultMaterial;
        Material m_Material;

        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

        // Like Unity, reading gives the shared default UI material when none is set.
        public Material material
        {
            get
            {
                if (m_Material != null) return m_Material;
                if (s_DefaultMaterial == null) s_DefaultMaterial = new Material("Default UI Material");
                return s_DefaultMaterial;
            }
            set { m_Material = value; }
        }

        // Fades the drawn alpha only (not color); nothing is drawn here.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
        }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp(value, 0f, 1f); }
        }
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Slider : MonoBehaviour
    {
        public class SliderEvent : UnityEvent<float> { }

        float m_Value;

        public SliderEvent onValueChanged { get; } = new SliderEvent();

        // Clamped to Unity's default range 0..1; a change fires onValueChanged, as in Unity.
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, 0f, 1f);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : MonoBehaviour
    {
        public string text { get; set; } = "";
    }

    public class CanvasScaler : MonoBehaviour
    {
    }
}
