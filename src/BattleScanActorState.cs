/*
 * Battle_ScanActor state. On enter it shows tip 1002, switches the actor effect on, and starts
 * checking the actor tracker in the ScanModel stage. On exit it switches the effect off again.
 */
using UnityEngine;
using Vuforia;
using EVRITRO;

public class BattleScanActorState : BattleBase
{
    public BattleScanActorState() : base(BattleState.Battle_ScanActor) { }
    public override void OnEnter()
    {
        base.OnEnter();
        BattleUIManager.GetBattleUiManager.SetTips(1002);//设置引导词

        BattleManager.GetBattleManager._playerControl.SetActorEff(true);
        BattleManager.GetBattleManager._playerControl.StartCheckActorTrackerStatus(PlayerControl.Actor_OperActionStage.ScanModel);

    }
    public override void OnExecute()
    {
        base.OnExecute();



    }
    public override void OnExit()
    {
        base.OnExit();

        BattleManager.GetBattleManager._playerControl.SetActorEff(false);
    }



}
