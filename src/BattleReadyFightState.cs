/*
 * Resets both sides' battle counters, then branches on whether this player moves first. Each
 * branch hands SetSent a callback that shows a 0.2-second aside and then enters the matching
 * turn-start state.
 */
using EVRITRO;

public class  BattleReadyFightState: BattleBase
{
   public BattleReadyFightState() : base(BattleState.Battle_ReadyFight)
    {
    }

    public override void OnEnter()
    {
        base.OnEnter();

        // Starting values: round 1 and bout 1, 5 cards each side, and no discards for the player.
        BattleFightData.GetBattleFightDataManager.MyRound = 1;
        BattleFightData.GetBattleFightDataManager.MySurplusCardCount = 5;
        BattleFightData.GetBattleFightDataManager.MyDisCardCount = 0;
        BattleFightData.GetBattleFightDataManager.MyCurBout = 1;

        BattleFightData.GetBattleFightDataManager.EnemyRound = 1;
        BattleFightData.GetBattleFightDataManager.EnemySurplusCardCount= 5;

        // The two branches differ only in the aside text and the target state: Battle_MyBout_Start
        // when _isSente is true, Battle_EnemyBout_Start otherwise.
        if(BattleManager.GetBattleManager._isSente)
        {
            BattleManager.GetBattleManager.SetSent(() => {
                BattleUIManager.GetBattleUiManager.SetAside("您的回合", 0.2f, () => {
                    BattleManager.GetBattleManager.SetPerformTransition(BattleState.Battle_MyBout_Start);
                });
            });
        }
        else
        {
            BattleManager.GetBattleManager.SetSent(() => {
                BattleUIManager.GetBattleUiManager.SetAside("敌方回合", 0.2f, () => {
                    BattleManager.GetBattleManager.SetPerformTransition(BattleState.Battle_EnemyBout_Start);
                });
            });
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
