using UnityEngine;

/// <summary>
/// 音效播放，音量控制；音效可以重叠播放
/// </summary>
public class SoundPlayer
{
    /// <summary>
    /// Kept in a static so it can be set before the player exists, as in MusicPlayer.
    /// </summary>
    private static float volume = 1;

    //播放器
    private static AudioSource player;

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
            GameObject o = new GameObject("SoundPlayer");
            Object.DontDestroyOnLoad(o);
            player = o.AddComponent<AudioSource>();
            player.playOnAwake = false;
            player.volume = volume;
        }
    }

    /// <summary>
    /// 播放一次音效
    /// </summary>
    public static void Play(AudioClip clip)
    {
        if (clip == null)
        {
            return;
        }
        TestCreatePlayer();
        player.PlayOneShot(clip);
    }
}
