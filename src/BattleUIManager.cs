/*
 * Runs the battle HUD: the two player info panels, the tip line, the fading aside text with its
 * voice clip, and the victory and defeat screens. Awake publishes a static instance that OnDestroy
 * clears, and Start fills both panels from the current room's local and remote player info. Each
 * tip and aside setter first checks BattleFightData's IsOver flag and hides its text once the
 * battle is over. The int overloads look up a data record by id, show its text and play a sound
 * named by the record's Id, while the string overloads show the text as given. Showing victory or
 * defeat schedules a return to the lobby five seconds later.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class BattleUIManager : MonoBehaviour
{
    static BattleUIManager _instance;
    /// <summary>
    /// Null before Awake and after OnDestroy; BattleManager and PlayerControl reach the HUD through
    /// it.
    /// </summary>
    public static BattleUIManager GetBattleUiManager
    {
        get { return _instance; }
    }

    /// <summary>
    /// UI控制器
    /// </summary>
    public UI_playerBattleInfo _ui_myPlayer;
    public UI_playerBattleInfo _ui_oppoPlayer;
    /// <summary>
    /// 胜利界面
    /// </summary>
    public GameObject _vitory_obj;
    /// <summary>
    /// 失败界面
    /// </summary>
    public GameObject _defeat_obj;
    /// <summary>
    /// 旁白
    /// </summary>
    public Text _tx;
    public Text _tips_tx;

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        InitPlayerData();
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    public void OnDestroy()
    {
        _ui_myPlayer = null;
        _ui_oppoPlayer = null;
        _instance = null;
    }

    /// <summary>
    /// 初始化玩家
    /// </summary>
    public void InitPlayerData()
    {
        // Unity's object bool check skips a panel that is unassigned or destroyed.
        if (_ui_myPlayer)
        {
            _ui_myPlayer.InitPlayerDate(Global.Instance.currRoom.localPlayerInfo);
        }
        if (_ui_oppoPlayer)
        {
            _ui_oppoPlayer.InitPlayerDate(Global.Instance.currRoom.remotePlayerInfo);
        }
    }

    /// <summary>
    /// 更新玩家战斗数值
    /// </summary>
    /// <param name="parameters">Parameters.</param>
    void OnActorPropertiesUpdate(params object[] parameters)
    {
        // Element 0 picks the local or the opponent panel, and the whole array is handed to
        // SetHeroInfo.
        bool isMyTarget = (bool)parameters[0];
        if (isMyTarget)
        {
            _ui_myPlayer.SetHeroInfo(parameters);
        }
        else
        {
            _ui_oppoPlayer.SetHeroInfo(parameters);
        }
    }

    /// <summary>
    /// 设置耍法提示
    /// </summary>
    /// <param name="tipsStr"></param>
    public void SetTips(string tipsStr)
    {
        // Once the battle is over, the tip line is hidden instead of being updated.
        if (IsOver())
        {
            _tips_tx.gameObject.SetActive(false);
            return;
        }

        if(_tips_tx ==null)
        {
            return;
        }

        _tips_tx.text = tipsStr;
    }

    /// <summary>
    /// 设置耍法提示
    /// </summary>
    /// <param name="tipsStr"></param>
    public void SetTips(int tipsStrID)
    {
        if (IsOver())
        {
            _tips_tx.gameObject.SetActive(false);
            return;
        }

        // The id becomes a string key for the lookup; with no matching record the current text
        // stays and no sound plays.
        BattleTisMuiscData battleTisMuiscData = Res.ResManager.Instance.GetBattleMuiscData(tipsStrID.ToString());
        if (battleTisMuiscData != null)
        {
            if (_tips_tx == null)
            {
                return;
            }

            _tips_tx.text = battleTisMuiscData.Sec;
            // Plays the clip whose resource name is the record's Id.
            ShowTipsSoure(battleTisMuiscData.Id);
        }
    }

    /// <summary>
    /// 设置旁白信息
    /// </summary>
    /// <param name="tipsStr"></param>
    public void SetAside(int tipsStrID, float time, Action callback = null)
    {
        if (IsOver())
        {
            _tx.gameObject.SetActive(false);
            return;
        }

        BattleTisMuiscData battleTisMuiscData = Res.ResManager.Instance.GetBattleMuiscData(tipsStrID.ToString());
        if (battleTisMuiscData!=null)
        {
            if (_tx == null)
            {
                return;
            }

            _tx.text = battleTisMuiscData.Sec;
            ShowTipsSoure(battleTisMuiscData.Id);

            // Fades the aside in over 0.3 seconds; a time of zero or less leaves it shown and
            // never calls callback.
            BTween.Alpha(_tx.transform, 1, 0.3f);

            if (time > 0)
            {
                // Example: SetAside(1015, 1, cb) shows the text, then one second later starts the
                // 0.3-second fade-out and calls cb right away, at the start of the fade.
                vp_Timer.In(time, () =>
                {
                    StartFadeOutAside();

                    if (callback != null)
                        callback();

                }, null);
            }
        }
    }

    /// <summary>
    /// 设置旁白信息
    /// </summary>
    /// <param name="time"></param>
    public void SetAside(string tipsStrID, float time, Action callback = null)
    {
        if (IsOver())
        {
            _tx.gameObject.SetActive(false);
            return;
        }

        if (_tx == null)
        {
            return;
        }

        _tx.text = tipsStrID;
       
        BTween.Alpha(_tx.transform, 1, 0.3f);

        if (time > 0)
        {
            vp_Timer.In(time, () =>
            {
                StartFadeOutAside();
                if (callback != null)
                    callback();
            }, null);
        }
    }

    /// <summary>
    /// Only fades to transparent and leaves the object active, so the next SetAside can fade it
    /// back in.
    /// </summary>
    void StartFadeOutAside()
    {
        if (_tx == null)
        {
            return;
        }

        BTween.Alpha(_tx.transform, 0, 0.3f);
    }

    public void ShowTipsSoure(string musicID)
    {
        // A missing resource at this path leaves musicRes null and nothing plays.
        string str = "Sounds/Battle/" + musicID;
        UnityEngine.Object musicRes = Resources.Load(str);
        // Instantiate clones the loaded asset, and the clone is what SoundPlayer gets.
        AudioClip musicClip = musicRes != null ? Instantiate(musicRes) as AudioClip : null;
        if (musicClip != null)
        {
            SoundPlayer.Play(musicClip);
        }
    }

    /// <summary>
    /// 更新界面回合数据 
    /// </summary>
    public void UpdateMyRoundData()
    {
        // These read the counters from BattleFightData at call time, so callers change the data
        // first and then refresh.
        _ui_myPlayer.UpdateMyRound(BattleFightData.GetBattleFightDataManager.MyRound);
    }

    /// <summary>
    /// 更新界面战斗数据
    /// </summary>
    public void UpdateMyCard()
    {
        _ui_myPlayer.UpdateMyCard(BattleFightData.GetBattleFightDataManager.MySurplusCardCount);
    }

    public void UpdateEnemyRoundData()
    {
        _ui_oppoPlayer.UpdateMyRound(BattleFightData.GetBattleFightDataManager.EnemyRound);
    }

    public void UpdateEnemyCardCount()
    {
        _ui_oppoPlayer.UpdateMyCard(BattleFightData.GetBattleFightDataManager.EnemySurplusCardCount);
    }

    /// <summary>
    /// 显示胜利界面
    /// </summary>
    public void SetVitory(int exp,int point)
    {
        _vitory_obj.SetActive(true);
        // The victory object must carry a UI_BattleVictory component to receive the reward values.
        _vitory_obj.GetComponent<UI_BattleVictory>().SetData(exp, point);
        FinishBattle();
    }

    /// <summary>
    /// 显示失败界面
    /// </summary>
    public void SetDefeat()
    {
        _defeat_obj.SetActive(true);
        FinishBattle();
    }

    public void UpdateBuff(params object[] parameters)
    {
        // Payload layout: [0] local target flag, [1] buff type, [2] added flag, [3] icon name,
        // [4] text shown.
        bool isMyTarget = (bool)parameters[0];
        int type = (int)parameters[1];
        bool isAdd = (bool)parameters[2];
        string icon = (string)parameters[3];
        string sec = (string)parameters[4];

        if (isMyTarget)
        {
            _ui_myPlayer.SetBuff(type,isAdd,icon,sec);
        }
        else
        {
            _ui_oppoPlayer.SetBuff(type, isAdd, icon, sec);
        }
    }

    /// <summary>
    /// 战斗结束 
    /// </summary>
    void FinishBattle()
    {
        // The lobby return runs five seconds after a result screen appears.
        vp_Timer.In(5, () =>
        {
            //撤退
            OutBattle();
        }, null);
    }

    bool IsOver()
    {
        return BattleFightData.GetBattleFightDataManager.IsOver;
    }

    public void OutBattle()
    {
        // The room is destroyed before the lobby loads; both the disconnect alert and FinishBattle
        // end here.
        Global.Instance.DestroyRoom();
        Scene.SceneManager.Instance.LoadScene(Scene.SceneManager.SceneEnum.Lobby);
    }
}
