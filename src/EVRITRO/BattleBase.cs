/*
 * Base class for battle states: it holds the state id given at construction, logs on enter and
 * exit, and leaves OnExecute empty. Subclasses call the base first in each override.
 */
using UnityEngine;

namespace EVRITRO
{
    public class BattleBase
    {
        /// <summary>
        /// Starts as INVALID but is always replaced by the constructor argument.
        /// </summary>
        protected BattleState _state = BattleState.INVALID;

        public BattleBase(BattleState state)
        {
            _state = state;
        }
        public BattleState State { get { return _state; } }

        /// <summary>
        /// 进入状态
        /// </summary>
        public virtual void OnEnter()
        {
            Debug.LogFormat(">>>>进入 {0} 状态", _state);
        }

        /// <summary>
        /// Called repeatedly while the state is active; empty here, so per-frame work belongs to
        /// subclasses.
        /// </summary>
        public virtual void OnExecute()
        {
        }

        /// <summary>
        /// 退出状态
        /// </summary>
        public virtual void OnExit()
        {
            Debug.LogFormat("<<<<退出 {0} 状态", _state);
        }
    }
}
