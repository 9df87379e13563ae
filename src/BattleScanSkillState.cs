/*
 * Battle_ScanSkill state. On enter it shows tip 1003, calls SetDisEff(true), and starts checking
 * the skill tracker in the ScanSkill stage. On exit it calls SetDisEff(false).
 */
using UnityEngine;
using Vuforia;
using EVRITRO;

public class BattleScanSkillState : BattleBase
{
    public BattleScanSkillState() : base(BattleState.Battle_ScanSkill) { }
    public override void OnEnter()
    {
        base.OnEnter();
        BattleUIManager.GetBattleUiManager.SetTips(1003);//设置引导词


        BattleManager.GetBattleManager._playerControl.SetDisEff(true);
        BattleManager.GetBattleManager._playerControl.StartCheckSkillTrackerStatus(PlayerControl.Skill_OperActionStage.ScanSkill);
    }
    public override void OnExecute()
    {
        base.OnExecute();

    }
    public override void OnExit()
    {
        base.OnExit();
        BattleManager.GetBattleManager._playerControl.SetDisEff(false);
    }



}
