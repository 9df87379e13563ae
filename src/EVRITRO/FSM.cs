/*
 * A finite state machine that keeps one FSM object per FSMState in a dictionary and tracks which
 * one is current. The first state added becomes current and is entered at once; later ones are
 * only registered. A transition asks the current FSM which state a condition leads to, then exits
 * the old FSM and enters the new one. Both steps are skipped when the target equals the current
 * state. AddState must be called at least once before any transition, because PerformTransition
 * reads _currentFSM.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EVRITRO
{
    public class FSMSystem
    {
        /// <summary>
        /// One FSM per state key; AddState rejects duplicates.
        /// </summary>
        private Dictionary<FSMState, FSM> _fsmDictionary;

        private FSM _currentFSM;

        private FSMState _currentState;

        public FSMSystem()
        {
            _fsmDictionary = new Dictionary<FSMState, FSM>();
        }

        public FSMState CurrentState
        {
            get
            {
                return _currentState;
            }
        }

        //添加状态时，即进入状态
        public void AddState(FSM fsm)
        {
            if (fsm == null)
            {
                Debug.LogError("Error:Null reference is not allowed...");
                return;
            }

            // First State inserted is also the Initial state...
            // the state the machine is in when the simulation begins
            if (_fsmDictionary.Count == 0)
            {
                _fsmDictionary.Add(fsm.State, fsm);
                _currentState = fsm.State;
                _currentFSM = fsm;
                // Only the first state is entered here; every later state is entered only through
                // a transition.
                _currentFSM.EnterState();
                return;
            }

            // A second FSM for an existing key is logged and ignored, and the first one stays in
            // place.
            if (_fsmDictionary.ContainsKey(fsm.State))
            {
                Debug.LogErrorFormat("Error:{0}has already been added...", System.Enum.GetName(typeof(FSMState), fsm.State));
                return;
            }

            _fsmDictionary.Add(fsm.State, fsm);
        }

        public void DeleteState(FSMState state)
        {
            // FSMState.INVALID is always reserved
            if (state == FSMState.INVALID)
            {
                Debug.LogError("Error: Could not delete the fsm, INVALID is not allowed for a real state...");
                return;
            }

            // Search the List and delete the state if it's inside it
            if (_fsmDictionary.ContainsKey(state))
            {
                // Removal only drops the dictionary entry; _currentState and _currentFSM are left
                // unchanged.
                _fsmDictionary.Remove(state);
                Debug.LogFormat("已经删除状态 {0}...", System.Enum.GetName(typeof(FSMState), state));
                return;
            }
            Debug.LogErrorFormat("Error: {0} was not on the list of states...", System.Enum.GetName(typeof(FSMState), state));
        }

        public FSM GetState(FSMState state)
        {
            FSM fsm = null;

            if (state == FSMState.INVALID)
            {
                Debug.LogError("Error: Could not get the fsm, INVALID is not allowed for a real state...");
                return null;
            }

            // An unknown state is logged and gives null instead of throwing.
            if (_fsmDictionary.ContainsKey(state))
            {
                fsm = _fsmDictionary[state];
            }
            else
            {
                Debug.LogErrorFormat("Error: Could not get the fsm, {0} was not on the list of states...", System.Enum.GetName(typeof(FSMState), state));
            }
            return fsm;
        }

        public void PerformTransition(FSMTransitCondition condition)
        {
            if (condition == FSMTransitCondition.INVALID)
            {
                Debug.LogError("Error: INVALID is not allowed for a real transition...");
                return;
            }

            FSMState curState = _currentState;

            // The current FSM owns the mapping from condition to target state; INVALID means it
            // has no transition for this condition.
            FSMState nextState = _currentFSM.GetOutputState(condition);
            if (nextState == FSMState.INVALID)
            {
                Debug.LogErrorFormat("Error: INVALID does not have a target state for transition {0}...", System.Enum.GetName(typeof(FSMTransitCondition), condition));
                return;
            }

            // A condition that leads back to the current state does nothing: neither ExitState nor
            // EnterState is called.
            if (curState != nextState)
            {
                _currentState = nextState;
                OnStateTransited(curState, nextState);
            }
        }

        public void PerformTransition(List<FSMTransitCondition> conditions)
        {
            FSMState curState = CurrentState;

            // The current FSM picks one condition from the list. That condition is then resolved
            // the same way as in the single-condition overload.
            FSMTransitCondition fsmTransitionType = _currentFSM.GetPrioritizedCondition(conditions);
            if (fsmTransitionType == FSMTransitCondition.INVALID)
            {
                // An INVALID pick is only logged here; the target lookup below decides whether the
                // method returns.
                Debug.LogError("Error: INVALID is not allowed for a real transition...");
            }

            FSMState nextState = _currentFSM.GetOutputState(fsmTransitionType);
            if (nextState == FSMState.INVALID)
            {
                Debug.LogErrorFormat("Error: INVALID does not have a target state for transition {0}...", System.Enum.GetName(typeof(FSMTransitCondition), fsmTransitionType));
                return;
            }

            if (curState != nextState)
            {
                // _currentState is updated before OnStateTransited, so the old state reaches it as
                // a parameter rather than from the field.
                _currentState = nextState;
                OnStateTransited(curState, nextState);
            }
        }

        /// <summary>
        /// Virtual, so a subclass can replace the exit-then-enter sequence.
        /// </summary>
        protected virtual void OnStateTransited(FSMState curState, FSMState nextState)
        {
            // The old FSM finishes ExitState before the new one is looked up and entered.
            GetState(curState).ExitState();

            _currentFSM = GetState(nextState);

            _currentFSM.EnterState();
        }
    }

    /// <summary>
    /// Pairs a transition condition with an unsigned priority value.
    /// </summary>
    public class FSMTransitConditionPriority
    {
        public FSMTransitCondition _condition;
        public uint _priority;

        public FSMTransitConditionPriority(FSMTransitCondition condition, uint priority)
        {
            _condition = condition;
            _priority = priority;
        }
    }
}
