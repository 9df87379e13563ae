/*
 * Battle_Round_End state whose enter, execute and exit steps only call the BattleBase versions.
 */
using UnityEngine;
using UnityEngine.UI;
using EVRITRO;

public class BattleRoundEndState : BattleBase
{

    bool _isCheckDisCard = false;

    public BattleRoundEndState() : base(BattleState.Battle_Round_End) { }
    public override void OnEnter()
    {
        base.OnEnter();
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
