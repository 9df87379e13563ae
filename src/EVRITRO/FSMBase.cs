using System.Collections.Generic;

namespace EVRITRO
{
    /// <summary>
    /// One state of FSMSystem: its FSMState and the transitions leaving it, filled by subclasses.
    /// </summary>
    public class FSM
    {
        protected FSMState _state;

        protected Dictionary<FSMTransitCondition, FSMState> _transitions = new Dictionary<FSMTransitCondition, FSMState>();

        public FSM(FSMState state)
        {
            _state = state;
        }

        public FSMState State { get { return _state; } }

        public virtual void EnterState()
        {
        }

        public virtual void ExitState()
        {
        }

        /// <summary>
        /// INVALID when the condition leads nowhere from this state.
        /// </summary>
        public FSMState GetOutputState(FSMTransitCondition condition)
        {
            FSMState state;
            return _transitions.TryGetValue(condition, out state) ? state : FSMState.INVALID;
        }

        /// <summary>
        /// The list order is the priority: the first condition with a transition, else INVALID.
        /// </summary>
        public FSMTransitCondition GetPrioritizedCondition(List<FSMTransitCondition> conditions)
        {
            foreach (FSMTransitCondition condition in conditions)
            {
                if (_transitions.ContainsKey(condition))
                {
                    return condition;
                }
            }
            return FSMTransitCondition.INVALID;
        }
    }
}
