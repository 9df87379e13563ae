/*
 * Battle_Round_Start state whose enter, execute and exit steps only forward to BattleBase.
 */
using UnityEngine;
using UnityEngine.UI;
using EVRITRO;

public class BattleRoundStartState : BattleBase
{
    public BattleRoundStartState() : base(BattleState.Battle_Round_Start) { }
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
