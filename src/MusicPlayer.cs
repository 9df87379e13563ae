using UnityEngine;

/// <summary>
/// 音乐音效管理，播放，音量控制，播放和暂停
/// </summary>
public class MusicPlayer
{
    /// <summary>
    /// Settings are kept in statics so they can be set before the player exists; the setters apply
    /// them to an existing player, and a new player takes them when it is created.
    /// </summary>
    private static bool isMusicOn = true;
    private static float volume = 1;

    //播放器
    public static AudioSource player;

    public static bool IsMusicOn
    {
        get
        {
            return isMusicOn;
        }
        set
        {
            isMusicOn = value;
            if (player)
            {
                player.enabled = value;
            }
        }
    }

    public static float Volume
    {
        get
        {
            return volume;
        }
        set
        {
            volume = value;
            if (player)
            {
                player.volume = value;
            }
        }
    }

    /// <summary>
    /// 如果没有播放器就创建一个
    /// </summary>
    private static void TestCreatePlayer()
    {
        if (player == null)
        {
            GameObject o = new GameObject("MusicPlayer");
            // Kept across scene loads so music continues between scenes.
            Object.DontDestroyOnLoad(o);
            player = o.AddComponent<AudioSource>();
            player.playOnAwake = false;
            player.volume = volume;
            player.enabled = isMusicOn;
        }
    }

    /// <summary>
    /// 播放背景音乐
    /// </summary>
    public static void Play(AudioClip clip, bool resume, bool loop)
    {
        TestCreatePlayer();

        // A different clip stops the current one; the same clip is left as it is.
        if (player.clip != clip)
        {
            player.Stop();
            player.clip = clip;
        }

        player.loop = loop;

        // resume set to true restarts the clip from the beginning even when it is already playing.
        if (resume)
        {
            player.Stop();
        }

        // Without resume, a clip that is already playing continues from its current position.
        if (!player.isPlaying)
        {
            player.Play();
        }
    }

    /// <summary>
    /// 停止背景音乐播放
    /// </summary>
    public static void Stop()
    {
        if (player)
        {
            player.Stop();
        }
    }

    /// <summary>
    /// 暂停背景音乐播放
    /// </summary>
    public static void Pause()
    {
        TestCreatePlayer();

        // Pause and Resume do nothing until a clip has been assigned.
        if (player.clip != null)
        {
            player.Pause();
        }
    }

    /// <summary>
    /// 恢复背景音乐播放
    /// </summary>
    public static void Resume()
    {
        TestCreatePlayer();

        if (player.clip != null)
        {
            player.Play();
        }
    }
}
