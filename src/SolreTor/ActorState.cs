using UnityEngine;

namespace SolreTor
{
    public class ActorState : MonoBehaviour
    {
        public enum StateEnum
        {
            Appear,
        }

        /// <summary>
        /// Plays the animator state of the same name.
        /// </summary>
        internal void SwitchToStateOnClient(StateEnum toStateEnum)
        {
            GetComponent<Actor>().animator.Play(toStateEnum.ToString());
        }
    }
}
