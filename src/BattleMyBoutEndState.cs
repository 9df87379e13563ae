/*
 * Ends the player's turn with two chained 2-second asides, then reports the round end to the
 * server through the room's battle client. It requests no transition itself.
 */
using EVRITRO;
using UnityEngine;

public class BattleMyBoutEndState : BattleBase
{
    public BattleMyBoutEndState() : base(BattleState.Battle_MyBout_End)
    {
    }

    public override void OnEnter()
    {
        base.OnEnter();
        BattleUIManager.GetBattleUiManager.SetTips("您的回合结束");
        BattleUIManager.GetBattleUiManager.SetAside(1012, 2f,()=> {
            BattleUIManager.GetBattleUiManager.SetTips("敌方回合");
            // Nested so the enemy-turn notice appears only after the first aside finishes, and the
            // server hears of the round end only after both.
            BattleUIManager.GetBattleUiManager.SetAside("敌方回合",2f, () => {
                Global.Instance.currRoom.battleClient.SendRoundEnd();
            });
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
