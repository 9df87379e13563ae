/*
 * Battle_Result state: stops the Vuforia object tracker, waits three seconds, then submits a win
 * or loss based on BattleManager's IsWin. The callback hides the waiting panel, marks the match as
 * over, and shows either the victory screen with rewards or the defeat screen.
 */
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using EVRITRO;

using Account;

public class BattleResultState : BattleBase
{

    public BattleResultState() : base(BattleState.Battle_Result) { }
    public override void OnEnter()
    {
        base.OnEnter();

        TrackerManager.Instance.GetTracker<ObjectTracker>().Stop();

        vp_Timer.In(3, () => {

			SubmitBattleResule ();


    });

		}

	private void SubmitBattleResule()
	{
		// The waiting panel stays up until SubmitBattleCallBack hides it.
		PanelWait.Show ();

        AccountManager.CheckRewardAction action = BattleManager.GetBattleManager.IsWin ? AccountManager.CheckRewardAction.battle_win : AccountManager.CheckRewardAction.battle_lose;


		AccountManager.Instance.SubmitBattleResultEveryone(action, SubmitBattleCallBack);
	}

    void SubmitBattleCallBack(int point, int exp)
    {
        PanelWait.Hide();
        BattleFightData.GetBattleFightDataManager.IsOver = true;
        if (BattleManager.GetBattleManager.IsWin)
        {
            // Passes exp before point, the reverse of the callback's own parameter order.
            BattleUIManager.GetBattleUiManager.SetVitory(exp, point);
        }
        else
        {
            BattleUIManager.GetBattleUiManager.SetDefeat();
        }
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
