/*
 * Enemy-turn start state: it only shows a tip, and leaving it depends on a transition requested
 * elsewhere.
 */
using UnityEngine;

public class BattleEnemyBoutStartState : EVRITRO.BattleBase
{
    public BattleEnemyBoutStartState() : base(EVRITRO.BattleState.Battle_EnemyBout_Start)
    {
    }
    public override void OnEnter()
    {
        base.OnEnter();
        BattleUIManager.GetBattleUiManager.SetTips("敌方回合");
    }

    public override void OnExecute()
    {
        base.OnExecute();
    }
    public override void OnExit()
    {
        base.OnExit();
    }
}
