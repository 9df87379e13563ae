// Stand-in for Unity's Animator: a clock per played state; normalizedTime grows by deltaTime / clip length (every clip lasts 1 s).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;

        public float normalizedTime { get; internal set; }

        // Matches the state's name or its "Base Layer." path.
        public bool IsName(string name)
        {
            return stateName != null && (name == stateName || name == "Base Layer." + stateName);
        }
    }

    public class Animator : Behaviour
    {
        const float ClipLength = 1f;
        static readonly List<Animator> playing = new List<Animator>();

        // Not copied by Instantiate: a clone starts with no state playing, as in Unity.
        [System.NonSerialized] string m_State;
        [System.NonSerialized] float m_Time;

        static Animator()
        {
            EngineHost.FrameStep += Advance;
        }

        public void Play(string stateName)
        {
            Play(stateName, -1, 0f);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_State = stateName;
            m_Time = normalizedTime;
            if (!playing.Contains(this)) playing.Add(this);
        }

        // The new state starts at once; the blend itself is not simulated.
        public void CrossFade(string stateName, float transitionDuration)
        {
            Play(stateName, -1, 0f);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { stateName = m_State, normalizedTime = m_Time };
        }

        // Each frame an enabled animator on an active object advances; destroyed ones are dropped.
        static void Advance()
        {
            for (int i = playing.Count - 1; i >= 0; i--)
            {
                Animator a = playing[i];
                if (!a) { playing.RemoveAt(i); continue; }
                if (a.enabled && a.gameObject.activeInHierarchy)
                    a.m_Time += Time.deltaTime / ClipLength;
            }
        }
    }
}
