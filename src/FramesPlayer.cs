/*
 * Plays a sprite animation on a SpriteRenderer, or on a UI Image when there is no SpriteRenderer,
 * stepping one frame in BUpdate each time the frame interval elapses. Play shows the start frame,
 * enables the component and plays the optional sound, while Pause and Stop disable it; IsPlaying
 * reports the enabled state. A non-looping run stops after the last frame and calls OnPlayEnd.
 */
using UnityEngine;
using UnityEngine.UI;

public class FramesPlayer : BMonoBehaviour
{
    public Sprite[] sprites;
    SpriteRenderer spriteRenderer;
    Image image;
    /// <summary>
    /// 播放帧率
    /// </summary>
    public int fps = 6;
    public bool autoPlay;
    public bool loop;

    float timer;
    float time;

    public Transform trans;

    int currIndex;

    public AudioClip sound;
    AudioSource player;
    public float soundVolume = 1f;

    public delegate void Delegate();
    public Delegate OnPlayEnd;

    void Awake() {
        spriteRenderer = GetComponent<SpriteRenderer>();
        image = GetComponent<Image>();

        // The frame interval is computed once here, so changing fps later has no effect; fps 6
        // gives about 0.167 seconds.
        time = 1 / (float)fps;

        if (autoPlay)
        {
            Play();
        }
        else
        {
            Stop();
        }
    }

    override protected void BUpdate()
    {
        base.BUpdate();
        timer += Time.deltaTime;
        if (timer >= time)
        {
            // Resetting to zero instead of subtracting the interval drops the remainder, so at
            // most one frame advances per call even after a long frame.
            timer = 0;
            currIndex++;
            // With 4 sprites the index goes from 3 to 4 here: a non-looping run stops with frame 3
            // still shown, and a looping one wraps to 0.
            if (currIndex > sprites.Length - 1)
            {
                if (!loop)
                {
                    Stop();
                    if (OnPlayEnd != null)
                    {
                        OnPlayEnd();
                    }
                    return;
                }
                else
                {
                    currIndex = 0;
                }
            }

            if (spriteRenderer)
            {
                spriteRenderer.sprite = sprites[currIndex];
            }
            else if(image)
            {
                image.sprite = sprites[currIndex];
            }
        }
    }
    public void Pause() {
        this.enabled = false;
    }
    public void Stop() {
        this.enabled = false;
        timer = 0;
    }
    public void Play() {
        // Passing null clears any callback left by an earlier Play, whereas Play(int) keeps
        // whatever callback is set.
        Play(null);
    }
    public void Play(Delegate OnPlayEnd) {
        this.OnPlayEnd = OnPlayEnd;
        Play(0);
    }
    public void Play(int startFrameIndex)
    {
        // The index is used directly, so it must lie within sprites.
        currIndex = startFrameIndex;
        if (spriteRenderer)
        {
            spriteRenderer.sprite = sprites[currIndex];
            spriteRenderer.enabled = true;
        }
        else if (image)
        {
            image.sprite = sprites[currIndex];
            image.enabled = true;
        }

        timer = 0;
        this.enabled = true;
        PlaySound();
    }

    public bool IsPlaying {
        get {
            return this.enabled;
        }
    }
    //播放声音
    void PlaySound() {
        if (sound)
        {
            // The AudioSource is looked up on each play and added only when missing, set not to
            // loop or play on awake; Play restarts the clip from the beginning.
            player = GetComponent<AudioSource>();
            if (!player)
            {
                player = gameObject.AddComponent<AudioSource>();
                player.loop = false;
                player.playOnAwake = false;
            }

            if (player.clip != sound)
            {
                player.clip = sound;
            }
            player.volume = soundVolume;
            player.Play();
        }
    }

    public void SetAlpha(float alpha) {
        if (spriteRenderer)
        {
            Color targetColorSpr = spriteRenderer.color;
            targetColorSpr.a = alpha;
            spriteRenderer.color = targetColorSpr;

        }
        else if (image)
        {
            Color targetColorSpr = image.color;
            targetColorSpr.a = alpha;
            image.color = targetColorSpr;
        }
    }
}
