/*
 * Battle_ScanMap state that only sets BattleManager's _isOpenScanScene flag on enter; execute and
 * exit add nothing to BattleBase.
 */
using UnityEngine;
using UnityEngine.UI;
using EVRITRO;

public class BattleScanMapState : BattleBase
{
    public BattleScanMapState() : base(BattleState.Battle_ScanMap) { }
    public override void OnEnter()
    {
        base.OnEnter();
        BattleManager.GetBattleManager._isOpenScanScene = true;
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
