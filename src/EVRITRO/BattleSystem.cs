/*
 * Keeps one BattleBase per BattleState and tracks the current one. AddState registers bases; the
 * first becomes current and is entered at once. PerformTransition exits the current base,
 * switches, then enters the new one. CurrentState reads INVALID until a base has been added.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EVRITRO
{
    /// <summary>
    /// FSMSystem's twin for BattleBase states: the first state added is current and entered at once.
    /// </summary>
    public class BattleSystem
    {
        /// <summary>
        /// Keyed by each base's own State, so a second base with an already listed state is
        /// refused.
        /// </summary>
        private Dictionary<BattleState, BattleBase> _battleDictionary = new Dictionary<BattleState, BattleBase>();

        private BattleBase _currentBase;

        public BattleState CurrentState
        {
            get
            {
                return _currentBase != null ? _currentBase.State : BattleState.INVALID;
            }
        }

        public BattleBase CurrentBase
        {
            get
            {
                return _currentBase;
            }
        }

        public void AddState(BattleBase battleBase)
        {
            if (battleBase == null)
            {
                Debug.LogError("Error:Null reference is not allowed...");
                return;
            }

            if (_battleDictionary.ContainsKey(battleBase.State))
            {
                Debug.LogErrorFormat("Error:{0}has already been added...", battleBase.State);
                return;
            }

            _battleDictionary.Add(battleBase.State, battleBase);
            // Only the first added base is entered here; later bases wait for PerformTransition.
            if (_currentBase == null)
            {
                _currentBase = battleBase;
                _currentBase.OnEnter();
            }
        }

        /// <summary>
        /// The new state is current before its OnEnter runs, as OnEnter bodies ask for the next transition.
        /// </summary>
        public void PerformTransition(BattleState state)
        {
            if (state == BattleState.INVALID || !_battleDictionary.ContainsKey(state))
            {
                Debug.LogErrorFormat("Error: {0} was not on the list of states...", state);
                return;
            }

            // Asking for the current state does nothing, so OnExit and OnEnter are not rerun.
            if (state == CurrentState)
            {
                return;
            }

            // Never null here: a listed state means AddState already set a current base.
            _currentBase.OnExit();
            _currentBase = _battleDictionary[state];
            _currentBase.OnEnter();
        }
    }
}
