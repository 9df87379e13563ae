// Stand-in for Unity's AudioSource and AudioClip: no sound; a source reports playing from Play until Stop or Pause.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        [System.NonSerialized] bool m_Playing;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;

        // A disabled source, or one on an inactive object, is not playing (Unity stops it).
        public bool isPlaying { get { return m_Playing && enabled && gameObject.activeInHierarchy; } }

        // Like Unity, a disabled source or one without a clip does not start.
        public void Play()
        {
            if (clip != null && enabled && gameObject.activeInHierarchy) m_Playing = true;
        }

        // A one-shot sound does not touch clip or isPlaying; there is no sound to make.
        public void PlayOneShot(AudioClip clip) { }

        public void Pause() { m_Playing = false; }
        public void Stop() { m_Playing = false; }
    }
}
