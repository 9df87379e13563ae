/*
 * Ends the enemy's turn. It refreshes the enemy round and card-count UI, then shows a 2-second
 * aside, and its callback picks the next state. If the player has no cards left, play goes to
 * removal; otherwise the player's bout counter advances and their turn starts.
 */
using EVRITRO;
using UnityEngine;

public class BattleEnemyBoutEndState : BattleBase
{
    bool _isCheckDisCard;

    public BattleEnemyBoutEndState() : base(BattleState.Battle_EnemyBout_End)
    {
    }

    public override void OnEnter()
    {
        base.OnEnter();
        BattleUIManager.GetBattleUiManager.UpdateEnemyRoundData();
        BattleUIManager.GetBattleUiManager.UpdateEnemyCardCount();
        BattleUIManager.GetBattleUiManager.SetTips("敌方回合结束");
        BattleUIManager.GetBattleUiManager.SetAside("敌方回合结束", 2f,()=> {
           
            // Example: MySurplusCardCount 0 leads to Battle_Remove; 3 with MyCurBout 2 sets
            // MyCurBout to 3 and enters Battle_MyBout_Start.
            if (BattleFightData.GetBattleFightDataManager.MySurplusCardCount <= 0)
            {
                BattleManager.GetBattleManager.SetPerformTransition(BattleState.Battle_Remove);
            }
            else
            {
                BattleFightData.GetBattleFightDataManager.MyCurBout = BattleFightData.GetBattleFightDataManager.MyCurBout + 1;
                BattleManager.GetBattleManager.SetPerformTransition(BattleState.Battle_MyBout_Start);
            }
        });
    }

    public override void OnExecute()
    {
        base.OnExecute();
        // Fires only while _isCheckDisCard is set and the virtual button is released; the flag is
        // then cleared so Battle_Remove is requested once.
        if (_isCheckDisCard && !BattleManager.GetBattleManager._playerControl.CheckVirtualButtonPess())
        {
          
            BattleManager.GetBattleManager._playerControl.SetDisEff(false);
            BattleManager.GetBattleManager.SetPerformTransition(BattleState.Battle_Remove);
            _isCheckDisCard = false;
        }
    }

    public override void OnExit()
    {
        base.OnExit();
        BattleManager.GetBattleManager._playerControl.SetDisEff(false);
    }
}
