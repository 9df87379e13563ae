/*
 * Battle_Remove state: shows tip 1008, then after five seconds resets this player's counters for a
 * new round and moves to Battle_MyBout_Start.
 */
using UnityEngine;
using UnityEngine.UI;
using EVRITRO;


public class BattleRemoveState : BattleBase
{
    public BattleRemoveState() : base(BattleState.Battle_Remove) { }
    public override void OnEnter()
    {
        base.OnEnter();

        BattleUIManager.GetBattleUiManager.SetTips(1008);


        vp_Timer.In(5, () =>
        {
            // The new remaining count is one less than the discard count; for example, 6 discarded
            // cards leave 5.
            BattleFightData.GetBattleFightDataManager.MySurplusCardCount = BattleFightData.GetBattleFightDataManager.MyDisCardCount - 1;

            BattleFightData.GetBattleFightDataManager.MyDisCardCount = 0;

            BattleFightData.GetBattleFightDataManager.MyCurBout = 1;

            BattleFightData.GetBattleFightDataManager.MyRound++;

            BattleFightData.GetBattleFightDataManager.UsedSkillCardLsit.Clear();

            BattleManager.GetBattleManager.SetPerformTransition(BattleState.Battle_MyBout_Start);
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
