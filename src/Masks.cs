/*
 * Drives a scanning overlay. Init resets every mask image to the colour masks[0] had on Awake and
 * runs the scan line. Scaned tints the masks with scanedColor, stops the line and plays the
 * optional sound. The tip text pulses on its own timer throughout.
 */
using UnityEngine;
using UnityEngine.UI;

public class Masks : MonoBehaviour
{
    public Color scanedColor = new Color(0f, 1f, 0f, 0.3f);
    public ScanLine scanLine;
    public AudioClip sound;
    public Transform tipText;
    public Image[] masks;

    private AudioSource audioSource;

    private Color defaultColor;
    private float shakeTimer;

    void Awake()
    {
        // Requires at least one mask, whose starting colour becomes the reset colour for all of
        // them.
        defaultColor = masks[0].color;

        if (sound)
        {
            audioSource = GetComponent<AudioSource>();

            if (!audioSource)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
                audioSource.loop = false;
                audioSource.playOnAwake = false;
            }
        }
    }

    void Start()
    {
        Init();
    }

    void Update()
    {
        if (tipText)
        {
            shakeTimer -= Time.deltaTime;

            if (shakeTimer <= 0)
            {
                // shakeTimer starts at 0, so the first pulse fires on the first frame. Each pulse
                // grows to 1.2 in 0.5s, waits 0.5s, then shrinks back over 0.6s, which ends inside
                // the 3s period.
                shakeTimer = 3f;

                BTween.Scale(tipText, new Vector3(1.2f, 1.2f, 1.2f), 0.5f, BTween.EaseType.ExpoEaseOut, ScaleBack);
            }
        }
    }

    void ScaleBack()
    {
        Invoke("ScaleBackDelay", 0.5f);
    }

    void ScaleBackDelay()
    {
        BTween.Scale(tipText, Vector3.one, 0.6f, BTween.EaseType.BackEaseOut);
    }

    internal void Init()
    {
        if (scanLine)
            scanLine.enabled = true;

        for (int i = 0; i < masks.Length; i++)
        {
            masks[i].color = defaultColor;
        }
    }

    internal void Scaned()
    {
        if (scanLine)
            scanLine.enabled = false;

        for (int i = 0; i < masks.Length; i++)
        {
            masks[i].color = scanedColor;
        }

        if (sound)
        {
            audioSource.clip = sound;
            audioSource.Play();
        }
    }
}
