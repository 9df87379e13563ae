using Room;
using UnityEngine;

/// <summary>
/// 游戏全局变量
/// </summary>
public class Global
{
    /// <summary>
    /// 游戏模式：线上、本地
    /// </summary>
    internal enum GameMode
    {
        /// <summary>
        /// 线上模式
        /// </summary>
        Online,

        /// <summary>
        /// 测试模式
        /// </summary>
        Offline,
    }

    /// <summary>
    /// 战斗观察模式
    /// </summary>
    internal enum BattleSeeMode
    {
        /// <summary>
        ///ar模式
        /// </summary>
        AR,

        /// <summary>
        /// Mr观察
        /// </summary>
        MR,
    }
    /// <summary>
    /// Request URLs are built by appending a path to this base.
    /// </summary>
    public const string serverUrl = "http://www.gameserver.example:8028/";//new test 服务器

    #region 全局变量接口

    private static Global instance;

    /// <summary>
    /// 生成全局静态类
    /// （使用前先生成全局类）
    /// </summary>
    private Global() { }

    /// <summary>
    /// 全局实例化
    /// </summary>
    internal static Global Instance
    {
        get
        {
            // The instance is created on first access.
            return instance ?? (instance = new Global());
        }
    }

    /// <summary>
    /// 当前渠道
    /// </summary>
    internal GameMode currGameMode { get; private set; }

    /// <summary>
    /// 当前房间
    /// </summary>
    internal NetRoom currRoom { get; private set; }

    /// <summary>
    /// 游戏中共用变量
    /// </summary>
    internal BattleSeeMode currBattleSeeMode { get; set; }

    #endregion

    #region 全局变量逻辑

    /// <summary>
    /// NetRoom's constructor sets this, and PlayerInfo.IsLocal compares against it.
    /// </summary>
    internal static string playerId;

    /// <summary>
    /// 生成房间
    /// </summary>
    internal void CreateRoom()
    {
        // Only one room can exist at a time. A second call logs an error and keeps the old room
        // and mode.
        if (currRoom != null)
        {
            UnityEngine.Debug.LogError("旧的房间未销毁!");
            return;
        }
        currRoom = new NetRoom();
        currGameMode = GameMode.Online;
    }

    /// <summary>
    /// 销毁游戏
    /// </summary>
    internal void DestroyRoom()
    {
        // If there is no room, it still switches the mode to Offline.
        if (currRoom != null)
        {
            currRoom.Destroy();
            currRoom = null;
        }
        currGameMode = GameMode.Offline;
    }
    #endregion
}
