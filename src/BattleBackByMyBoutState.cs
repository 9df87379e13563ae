/*
 * Shows a prompt asking the player to move the skill card beside the board. It then polls each
 * frame until the virtual button is no longer pressed, and moves to Battle_MyBout_End.
 */
using EVRITRO;

public class BattleBackByMyBoutState : BattleBase
{
    bool _isCheckDisCard;

    public BattleBackByMyBoutState() : base(BattleState.Battle_BackByMyBout)
    {
    }

    public override void OnEnter()
    {
        base.OnEnter();
        BattleUIManager.GetBattleUiManager.SetTips("请将技能卡移开到对战盘旁边");
        BattleUIManager.GetBattleUiManager.SetAside("请将技能卡移开到对战盘旁边", 2f);
        _isCheckDisCard = true;
    }
    public override void OnExecute()
    {
        base.OnExecute();
        // _isCheckDisCard makes the transition request happen once, even though OnExecute keeps
        // running until the state machine switches.
        if(_isCheckDisCard&& !BattleManager.GetBattleManager._playerControl.CheckVirtualButtonPess())
        {
            BattleManager.GetBattleManager._playerControl.SetDisEff(false);
            BattleManager.GetBattleManager.SetPerformTransition(BattleState.Battle_MyBout_End);
            _isCheckDisCard = false;
        }
    }

    public override void OnExit()
    {
        base.OnExit();
        // Both effects are switched off on leaving, whichever path caused the exit.
        BattleManager.GetBattleManager._playerControl.SetActorEff(false);
        BattleManager.GetBattleManager._playerControl.SetDisEff(false);
    }
}
