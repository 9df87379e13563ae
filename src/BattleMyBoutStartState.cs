/*
 * Starts the player's turn. With no cards left it sends game over and stays put. Otherwise, after
 * a 2-second aside, it refreshes the round and card UI and moves to skill scanning.
 */
using EVRITRO;

public class BattleMyBoutStartState : BattleBase
{
    public BattleMyBoutStartState() : base(BattleState.Battle_MyBout_Start)
    {
    }

    public override void OnEnter()
    {
        base.OnEnter();
       
        // The early return skips the aside, so no transition is requested here on game over.
        if (BattleFightData.GetBattleFightDataManager.MySurplusCardCount <= 0)
        {
            Global.Instance.currRoom.battleClient.SendGameOver();
            return;
        }

        BattleUIManager.GetBattleUiManager.SetAside(1011, 2f, () => {
            BattleUIManager.GetBattleUiManager.UpdateMyRoundData();
            BattleUIManager.GetBattleUiManager.UpdateMyCard();
            BattleManager.GetBattleManager.SetPerformTransition(BattleState.Battle_ScanSkill);
        });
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
