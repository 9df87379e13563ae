// Stand-in for Unity's coroutine handle and yield instructions.
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// This Coroutine, unlike Unity's, derives from no YieldInstruction.
    /// </summary>
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal int readyFrame;
        internal float resumeAt;
        internal CustomYieldInstruction wait;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }
}
