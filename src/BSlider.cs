/*
 * Stores a progress value clamped to 0..1 and pushes it to a Slider and to an Image's fill amount
 * on the same object, whichever are present.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 进度条：值 0~1，显示在同一物体的 Slider 或 Image（fillAmount）上
/// </summary>
public class BSlider : MonoBehaviour
{
    float current;

    public float value
    {
        get
        {
            return current;
        }
        set
        {
            // So 1.5 is stored and shown as 1.
            current = Mathf.Clamp01(value);
            Slider slider = GetComponent<Slider>();
            if (slider)
            {
                slider.value = current;
            }
            Image image = GetComponent<Image>();
            if (image)
            {
                image.fillAmount = current;
            }
        }
    }
}
