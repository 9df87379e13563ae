/*
 * Shared event keys for EventManager. Each value equals its field name, so a sender and a listener
 * match only when they use the same field. NetRoom raises OnPlayerInfosUpdate after each player
 * list arrives.
 */
using UnityEngine;

/// <summary>
/// 事件通知类
/// </summary>
public class EventNames
{
    public static string OnPlayerInfosUpdate = "OnPlayerInfosUpdate";//玩家信息更新
    public static string OnActorPropertiesUpdate = "OnActorPropertiesUpdate";//角色属性更新
    public static string OnRoundEnd = "OnRoundEnd";
    public static string OnSkillFinish = "OnSkillFinish";
    public static string ThrowEnemyCard = "ThrowEnemyCard";
    public static string GetOneCardBack = "GetOneCardBack";
    public static string Medical = "Medical";
    public static string AddOrRemoveBuff = "AddOrRemoveBuff";
}
