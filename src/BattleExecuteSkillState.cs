/*
 * Waits for the player to confirm a skill. It shows tip 1004, turns on the confirm effect, and
 * starts checking the actor tracker at the OperActionSure stage. The effect is turned off when the
 * state exits.
 */
using EVRITRO;
using UnityEngine;

public class BattleExecuteSkillState : BattleBase
{
    public BattleExecuteSkillState() : base(BattleState.Battle_ExecuteSkill)
    {
    }

    public override void OnEnter()
    {
        base.OnEnter();
         BattleUIManager.GetBattleUiManager.SetTips(1004);
        BattleManager.GetBattleManager._playerControl.SetSureEff(true);
        BattleManager.GetBattleManager._playerControl.StartCheckActorTrackerStatus(PlayerControl.Actor_OperActionStage.OperActionSure);
    }
    public override void OnExecute()
    {
        base.OnExecute();
    }
    public override void OnExit()
    {
        base.OnExit();
        BattleManager.GetBattleManager._playerControl.SetSureEff(false);
    }
}
