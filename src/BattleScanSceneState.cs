/*
 * Battle_ScanScene state. On enter it shows tip 1001 and turns on both the scene effect and the
 * scene scan state. On exit it turns only the effect off, leaving the scan state as it was set.
 */
using UnityEngine;
using Vuforia;
using EVRITRO;

public class BattleScanSceneState : BattleBase
{
    public BattleScanSceneState() : base(BattleState.Battle_ScanScene) { }
    public override void OnEnter()
    {
        base.OnEnter();

        BattleUIManager.GetBattleUiManager.SetTips(1001);//设置引导词

        //闪烁扫描地图
        BattleManager.GetBattleManager._playerControl.SetSceneEff(true);

        BattleManager.GetBattleManager._playerControl.SetSceneScanState(true);


    }
    public override void OnExecute()
    {
        base.OnExecute();



    }
    public override void OnExit()
    {
        base.OnExit();

        BattleManager.GetBattleManager._playerControl.SetSceneEff(false);
    }

}
