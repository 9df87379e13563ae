/*
 * Drives a battle scene by building a state machine of battle phases, ticking the current phase
 * from FixedUpdate, and routing every phase change through a guard that drops requests once the
 * battle is over. Awake publishes the instance through a static accessor, and OnDestroy clears it,
 * so other components reach the manager only while the scene object lives. OnEnable wires
 * event-bus handlers, some owned by the UI manager and the player control, plus a disconnect
 * callback chosen by whether this peer hosts; OnDisable removes the event-bus ones. Start tells
 * the network layer the scene is ready, builds the states, clears the over flag, shows the opening
 * prompt and finally sets the debug canvas.
 */
using UnityEngine;
using UnityEngine.Networking;

public class BattleManager : MonoBehaviour
{
    /// <summary>
    /// Static handle set in Awake and cleared in OnDestroy, so it is null before the first and
    /// after the second.
    /// </summary>
    static BattleManager _battleManager;
    /// <summary>
    /// Created in InitGameState from Start; FixedUpdate, CurrentState and GetBattleSystem all
    /// dereference it, so they rely on Start having run first.
    /// </summary>
    EVRITRO.BattleSystem _battleSystem;

    /// <summary>
    /// 控制类
    /// </summary>
    public PlayerControl _playerControl;
    /// <summary>
    /// 首攻
    /// </summary>
    public bool _isSente = true;
    /// <summary>
    /// 己方回合
    /// </summary>
    public bool _isMyBout = true;
    /// <summary>
    /// 是否胜利
    /// </summary>
    bool _isWin;

    /// <summary>
    /// 正反UI
    /// </summary>
    public UI_sent _ui_sent;
    /// <summary>
    /// 是否开启扫码场景
    /// </summary>
    public bool _isOpenScanScene;
    /// <summary>
    /// 游戏是否开始战斗
    /// </summary>
    public bool _isStartFight;
    /// <summary>
    /// 技能卡检测跳过
    /// </summary>
    internal bool _isSkipSkillCard;
    /// <summary>
    /// debug界面
    /// </summary>
    public GameObject _debugCanvas_Obj;
    /// <summary>
    /// 设置对应神说明
    /// </summary>
    public Transform _canvasSetup;

    #region 属性
    public static BattleManager GetBattleManager
    {
        get { return _battleManager; }
    }

    public EVRITRO.BattleSystem GetBattleSystem
    {
        get
        {   
            return _battleSystem;
        }
    }

    /// <summary>
    /// Forwards straight to the state machine, so reading it before InitGameState throws.
    /// </summary>
    public EVRITRO.BattleState CurrentState
    {
        get
        {
            return _battleSystem.CurrentState;
        }
    }

    internal bool IsWin
    {
        get
        {
            return _isWin;
        }

        set
        {
            _isWin = value;
        }
    }
    #endregion

    void Awake()
    {
        _battleManager = this;
    }

    /// <summary>
    /// 监听事件
    /// </summary>
    void OnEnable()
    {
        // BattleManager's own handler: it updates a hero panel and may end the game when the local
        // hp drops to zero.
        EventManager.AddEventListener(EventNames.OnActorPropertiesUpdate, OnActorPropertiesUpdate);

        //监听玩家断开连接事件
        if (BUNetManager.Instance.IsHost)
        {
            // The host listens for a lost client while a client listens for its own disconnect;
            // either path ends the battle through the same handler.
            BUNetManager.Instance.ChangeEventOnServerLostClient(OnEnemyExitGame);
        }
        else
        {
            BUNetManager.Instance.ChangeEventOnClientDisconnected(OnEnemyExitGame);
        }


        // These delegates belong to other components, so the BattleUIManager instance and the
        // serialized _playerControl must already be set when this runs.
        EventManager.AddEventListener(EventNames.AddOrRemoveBuff, BattleUIManager.GetBattleUiManager.UpdateBuff);
        EventManager.AddEventListener(EventNames.OnSkillFinish, _playerControl.SkillFinish);
        EventManager.AddEventListener(EventNames.ThrowEnemyCard, _playerControl.ThrowEnemyCard);
        EventManager.AddEventListener(EventNames.GetOneCardBack, _playerControl.GetOneCardBack);
    }

    void OnDisable()
    {
        EventManager.RemoveEventListener(EventNames.OnActorPropertiesUpdate, OnActorPropertiesUpdate);
        // ClearEventListener drops every listener on these events, not only the delegates added in
        // OnEnable.
        EventManager.ClearEventListener(EventNames.AddOrRemoveBuff);
        EventManager.ClearEventListener(EventNames.OnSkillFinish);
        EventManager.ClearEventListener(EventNames.ThrowEnemyCard);
        EventManager.ClearEventListener(EventNames.GetOneCardBack);
    }

    void Start()
    {
        //告知服务器游戏场景准备就绪
        BUNetManager.Instance.SetClientSceneReady();

        // States must exist before InitData and before the first FixedUpdate ticks the current
        // phase.
        InitGameState();
        InitData();
        InitDebug();
    }

    void FixedUpdate()
    {
        // Ticks the active phase at the fixed physics rate rather than once per rendered frame.
        _battleSystem.CurrentBase.OnExecute();
    }

    /// <summary>
    /// 转换状态
    /// </summary>
    /// <param name="state"></param>
    public void SetPerformTransition(EVRITRO.BattleState state)
    {
        //战斗已经结束
        if (BattleFightData.GetBattleFightDataManager.IsOver)
        {
            // Once IsOver is set, for example by OnEnemyExitGame, every later request is dropped
            // and the machine stays in its current phase.
            return;
        }

        _battleSystem.PerformTransition(state);
    }

    void OnActorPropertiesUpdate(params object[] parameters)
    {
        // Payload: [0] is true for the local player's actor and [2] carries its hp as an int; the
        // whole array also goes to the hero panel.
        bool isMyTarget = (bool)parameters[0];
        if (isMyTarget)
        {
            BattleUIManager.GetBattleUiManager._ui_myPlayer.SetHeroInfo(parameters);

            int hp = (int)parameters[2];//hp
            // Only a local hp of zero or below sends game over; the opponent reaching zero just
            // updates its panel.
            if (hp <= 0)
            {
                //发送游戏结束消息
                Global.Instance.currRoom.battleClient.SendGameOver();
            }
        }
        else
        {
            BattleUIManager.GetBattleUiManager._ui_oppoPlayer.SetHeroInfo(parameters);
        }
    }

    /// <summary>
    /// 敌方退出游戏
    /// </summary>
    /// <param name="netMsg"></param>
    void OnEnemyExitGame(NetworkMessage netMsg)
    {
        // Setting IsOver first blocks further transitions and makes BattleUIManager hide tips and
        // aside text; the alert's callback returns to the lobby through OutBattle.
        BattleFightData.GetBattleFightDataManager.IsOver = true;
        //撤退
        DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), _canvasSetup, "提示", "对方已断开游戏", 0, BattleUIManager.GetBattleUiManager.OutBattle);
    }

    /// <summary>
    /// The debug canvas follows a static flag that is read once, when Start runs.
    /// </summary>
    void InitDebug()
    {
        //初始化debug调试界面
        _debugCanvas_Obj.SetActive(UI_OpenDebug._isDebugMode);
    }

    /// <summary>
    /// 设置先后攻
    /// </summary>
    public void SetSent(System.Action callback)
    {
        // The opening side picks which face of the coin UI plays; with no _ui_sent assigned,
        // callback is never invoked.
        if (_isSente)
        {
            if(_ui_sent!=null)
                _ui_sent.SetZheng(callback);
        }
        else
        {
            if (_ui_sent != null)
                _ui_sent.SetFan(callback);
        }
    }

    void InitData()
    {
        // Cleared before the calls below, because SetTips and SetAside show nothing while IsOver
        // is true.
        BattleFightData.GetBattleFightDataManager.IsOver = false;

        BattleUIManager.GetBattleUiManager.SetTips("请扫描战斗盘");
        // The string overload shows the text as given and starts fading it out 2 seconds later.
        BattleUIManager.GetBattleUiManager.SetAside("请扫描战斗盘", 2.0f);
    }

    /// <summary>
    /// 战斗状态细
    /// </summary>
    public void InitGameState()
    {

        //初始化战斗系统
        _battleSystem = new EVRITRO.BattleSystem();

        //(1)扫描场景
        BattleScanMapState battleScanMapState = new BattleScanMapState();
        // Each phase is registered once here; later requests address them by EVRITRO.BattleState
        // values such as Battle_ScanActor.
        _battleSystem.AddState(battleScanMapState);

        //(2)扫描场景模型
        BattleScanSceneState battleScanSceneState = new BattleScanSceneState();
        _battleSystem.AddState(battleScanSceneState);

        //(3)扫描人物
        BattleScanActorState battleScanActorState = new BattleScanActorState();
        _battleSystem.AddState(battleScanActorState);

        //(4)确认闯关
        BattleReadyFightState battleReadyFightState = new BattleReadyFightState();
        _battleSystem.AddState(battleReadyFightState);

        //(5)回合开始
        BattleRoundStartState battleRoundStartState = new BattleRoundStartState();
        _battleSystem.AddState(battleRoundStartState);

        //(6)我方回合行动开始
        BattleMyBoutStartState battleMyBoutStartState = new BattleMyBoutStartState();
        _battleSystem.AddState(battleMyBoutStartState);

        //(6-1)扫描技能卡
        BattleScanSkillState battleScanSkillState = new BattleScanSkillState();
        _battleSystem.AddState(battleScanSkillState);

        //(6-2)执行技能卡
        BattleExecuteSkillState battleExcuteSkillState = new BattleExecuteSkillState();
        _battleSystem.AddState(battleExcuteSkillState);

        //(6-3)将人物卡和技能卡移回我方回合
        BattleBackByMyBoutState battleBackByMyBoutState = new BattleBackByMyBoutState();
        // PlayerControl.SkillFinish requests Battle_BackByMyBout, which leads into this move-back
        // phase.
        _battleSystem.AddState(battleBackByMyBoutState);
        
        //(6-4)结束回合
        BattleMyBoutEndState battleMyBoutEndState = new BattleMyBoutEndState();
        // PlayerControl.CheckAllBack requests Battle_MyBout_End once both the actor card and the
        // used skill card are back.
        _battleSystem.AddState(battleMyBoutEndState);

        //(7)敌方回合行动开始
        BattleEnemyBoutStartState battleEnemyBoutStartState = new BattleEnemyBoutStartState();
        _battleSystem.AddState(battleEnemyBoutStartState);

        //(7-1)结束回合
        BattleEnemyBoutEndState battleEnemyBoutEndState = new BattleEnemyBoutEndState();
        _battleSystem.AddState(battleEnemyBoutEndState);

        //(8)回合结束
        BattleRoundEndState battleRoundEndState = new BattleRoundEndState();
        _battleSystem.AddState(battleRoundEndState);

        //(9)战斗结算
        BattleResultState battleResultState = new BattleResultState();
        _battleSystem.AddState(battleResultState);

        //(10)推到状态
        BattleRemoveState battleRemoveState = new BattleRemoveState();
        _battleSystem.AddState(battleRemoveState);
    }

    public void OnDestroy()
    {
        // Clears the static handle so code running after the scene unloads sees null instead of a
        // destroyed object.
        _battleManager = null;
    }
}
