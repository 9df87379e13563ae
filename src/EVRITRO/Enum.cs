using UnityEngine;

namespace EVRITRO {
/// <summary>
/// Order is the flow of a battle, from scanning through alternating bouts to result; members after
/// INVALID take implicit values from 0, so inserting one renumbers all that follow.
/// </summary>
public enum BattleState {
	INVALID = -1,
	/// <summary>
	/// 战斗阶段：扫描地图
	/// </summary>
	Battle_ScanMap,
	/// <summary>
	/// 战斗阶段：扫描场景
	/// </summary>
	Battle_ScanScene,
	/// <summary>
	/// 战斗阶段：扫描角色
	/// </summary>
	Battle_ScanActor,
	/// <summary>
	/// 战斗阶段：准备战斗
	/// </summary>
	Battle_ReadyFight,
	/// <summary>
	/// 战斗阶段：回合开始
	/// </summary>
	Battle_Round_Start,
	/// <summary>
	/// 战斗阶段：我方回合开始
	/// </summary>
	Battle_MyBout_Start,
	/// <summary>
	/// 战斗阶段：扫描技能
	/// </summary>
	Battle_ScanSkill,
	/// <summary>
	/// 战斗阶段：已开火，等待子弹命中
	/// </summary>
	Battle_ExecuteSkill,
	/// <summary>
	/// 战斗阶段：已开火，子弹飞回
	/// </summary>
	Battle_BackByMyBout,
	/// <summary>
	/// 战斗阶段：我方回合结束
	/// </summary>
	Battle_MyBout_End,
	/// <summary>
	/// 战斗阶段：敌方回合开始
	/// </summary>
	Battle_EnemyBout_Start,
	/// <summary>
	/// 战斗阶段：敌方回合结束
	/// </summary>
	Battle_EnemyBout_End,
	/// <summary>
	/// 战斗阶段：回合结束
	/// </summary>
	Battle_Round_End,
	/// <summary>
	/// 战斗阶段：清除
	/// </summary>
	Battle_Remove,
	/// <summary>
	/// 战斗阶段：结算
	/// </summary>
	Battle_Result,
}

/// <summary>
/// Explicit values keep each state's number fixed even if members are reordered.
/// </summary>
public enum FSMState
{
	INVALID = -1,
	Game_ScanScene = 0,
	Game_ScanActor = 1,
	Game_ReadyFight = 2,
	Game_ScanSkill = 3,
	Game_ExecuteSkill = 4,
	Game_Turn = 5,
	Game_EnemyShooting = 6,
	Game_EnemyShootFinish = 7,
	Game_MyTureAgain = 8
}

/// <summary>
/// Triggers for moving between FSMState values; numbers are explicit so stored or sent values stay
/// stable.
/// </summary>
public enum FSMTransitCondition
{
	INVALID = -1,
	ScanScene_OnFound = 0,
	ScanScene_OnFound_Sucess = 1,
	ScanActor_OnFound = 2,
	ScanActor_OnFound_Sucess = 3,
	ReadyFight = 4,
	ScanSkill_Found = 5,
	ScanSkill_Found_Sucess = 6,
	ExecuteSkill_Ready = 7,
	ExecuteSkill_Attacked = 8,
	MyFight_End = 9,
	BeAttacked = 10,
	Fight_End = 11,
	MyTurnAgain = 12
}
}
