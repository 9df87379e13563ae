/*
 * Watches the battle board image target. When the board is found while
 * BattleManager._isOpenScanScene is set, it enters Battle_ScanScene and clears the flag. Scene
 * scanning is therefore triggered once per arming, not on every re-detection.
 */
using System;
using UnityEngine;
using Vuforia;
using EVRITRO;

public class MapTrackableEventHandler : CommonTrackableEventHandler
{ 
    private TrackableBehaviour _mTrackableBehaviour;

    public Action _onFoundCallBack;
    public Action _onLostCalBack;

    protected override void RegisterTrackableEventHandler()
    {
        // Binds to the ImageTargetBehaviour instead of the base's generic lookup, so the base's
        // own field stays unset.
        _mTrackableBehaviour = GetComponent<ImageTargetBehaviour>();
        if (_mTrackableBehaviour)
        {
            _mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }
    }

    protected override void TrackingFound()
    {
        base.TrackingFound();
        Debug.Log("识别到战斗盘、、、、、、");
        if (BattleManager.GetBattleManager._isOpenScanScene)
        {
            BattleManager.GetBattleManager.SetPerformTransition(BattleState.Battle_ScanScene);
            // Clearing the flag after the request stops later found events on the board from
            // re-entering scene scanning.
            BattleManager.GetBattleManager._isOpenScanScene = false;
        }
    }

    protected override void TrackingLost()
    {
        base.TrackingLost();
    }
}
