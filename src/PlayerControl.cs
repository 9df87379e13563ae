/*
 * Runs the card-scanning side of a turn, using Vuforia trackable handlers grouped under scene,
 * actor and skill containers. The Start methods arm every handler under a container, give them the
 * layer to check and record the current stage, while the Stop methods disarm them and reset the
 * stage to Null. HitSceneBox, HitActorBox and HitSkillCardBox then act on the stored stage: they
 * load the hero and send ready, cast the chosen skill, or record that a card was moved back. Once
 * both the actor card and the used skill card are back, CheckAllBack ends the turn through
 * BattleManager. Handlers wired by BattleManager move cards between the remaining and discard
 * counts and resend the count to the opponent.
 */
using UnityEngine;
using Vuforia;

public class PlayerControl : MonoBehaviour
{
    /// <summary>
    /// 施法者 即召唤体
    /// </summary>
    public SolreTor.Actor _currActor;

    #region 控件
    /// <summary>
    /// 显示场景Tips控件
    /// </summary>
    public Transform _sceneControlTransform;
    /// <summary>
    /// 显示人物Tips控件
    /// </summary>
    public Transform _actorControlTransform;
    /// <summary>
    /// 显示搜索属性Tips控件
    /// </summary>
    public Transform _sureControlTransform;
    /// <summary>
    /// 显示搜索技能Tips控件
    /// </summary>
    public Transform _skillControlTransform;
    /// <summary>
    /// 显示技能墓地Tips控件
    /// </summary>
    public Transform _DiscardControlTransform;

    /// <summary>
    /// 角色张放容量
    /// </summary>
    public Transform _ActorsHolder;
    /// <summary>
    /// 场景卡检测容器
    /// </summary>
    public GameObject _sceneImageTargets_Obj;

    /// <summary>
    /// 人物卡检测容器
    /// </summary>
    public GameObject _actorImageTargets_Obj;
    /// <summary>
    /// 技能卡检测容器
    /// </summary>
    public GameObject _skillImageTargets_Obj;
    /// <summary>
    /// 取消按钮检测器
    /// </summary>
    public VirtualButtonBehaviour _VirtualButton;
    #endregion

    /// <summary>
    /// Set only through the SetActorOpertionActionStage and SetSkillOpertionActionStage methods and
    /// read by the Hit methods to decide what a card hit means.
    /// </summary>
    Actor_OperActionStage _actorCheckStage;
    Skill_OperActionStage _skillCheckStage;

    /// <summary>
    /// Set when the actor card and when the matching skill card come back; CheckAllBack clears both
    /// only when both are true.
    /// </summary>
    bool _isInActor;
    bool _isInSkill;
    /// <summary>
    /// 当前的技能id
    /// </summary>
    internal int _curSkillId;

    #region Enum
    /// <summary>
    /// Null is the default, so a fresh PlayerControl ignores actor hits until a Start call sets a
    /// stage.
    /// </summary>
    public enum Actor_OperActionStage
    {
        Null = 0,//无状态
        ScanModel = 1,//扫描模型状态
        OperActionSure = 2,//操作确定技能区
        OperActionBack = 3,//操作角色卡回退
    }

    public enum Skill_OperActionStage
    {
        Null = 0,//无状态
        ScanSkill = 1,//扫描技能状态
        OperKillBack = 2,//操作技能卡回退
    }
    #endregion

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    #region 场景卡识别
    /// <summary>
    /// 开启或关闭场景卡识别
    /// </summary>
    public void SetSceneScanState(bool boolean)
    {
        Debug.Log("开启检测场景卡识别");
        ScenesTrackableEventHandler[] arry;
        // GetComponentsInChildren skips inactive children by default, so only handlers under
        // active objects change.
        arry = _sceneImageTargets_Obj.transform.GetComponentsInChildren<ScenesTrackableEventHandler>();
        for (int i = 0; i < arry.Length; ++i)
        {
            arry[i]._positionCheck = boolean;
        }
    }
    #endregion

    /// <summary>
    /// 敲打场景
    /// </summary>
    /// <param name="sceneCardID"></param>
    public void HitSceneBox(int sceneCardID)
    {
        LoadSceneModel(sceneCardID);

        // When the one-second aside starts fading, the machine moves to Battle_ScanActor, unless
        // the battle is already over.
        BattleUIManager.GetBattleUiManager.SetAside(1015, 1, () =>
        {
            BattleManager.GetBattleManager.SetPerformTransition(EVRITRO.BattleState.Battle_ScanActor);
        });
    }

    #region 生成场景
    /// <summary>
    /// 生成场景
    /// </summary>
    /// <param name="sceneCardId"></param>
    void LoadSceneModel(int sceneCardId)
    {
        Debug.Log("生成场景模型 " + sceneCardId);
    }
    #endregion

    /// <summary>
    /// 开启角色识别状态
    /// </summary>
    public void StartCheckActorTrackerStatus(Actor_OperActionStage stage)
    {
        Debug.Log("Tracker:Enable Stager:" + stage);

        // Only OperActionSure checks the confirm area ("SUREFIELD"); every other stage, Null
        // included, checks "ACTORFIELD".
        string layerName = string.Empty;
        switch (stage)
        {
            case Actor_OperActionStage.ScanModel:
                layerName = "ACTORFIELD";
                break;
            case Actor_OperActionStage.OperActionSure:
                layerName = "SUREFIELD";
                break;
            case Actor_OperActionStage.OperActionBack:
                layerName = "ACTORFIELD";
                break;
            default:
                layerName = "ACTORFIELD";
                break;
        }

        ActorTrackableEventHandler[] arry;
        arry = _actorImageTargets_Obj.transform.GetComponentsInChildren<ActorTrackableEventHandler>();
        for (int i = 0; i < arry.Length; ++i)
        {
            // Every handler is armed with the same layer, and its stored collider is reset to
            // null.
            arry[i]._positionCheck = true;
            arry[i]._checkLayerName = layerName;
            arry[i]._hit_boxCollider = null;
        }
        SetActorOpertionActionStage(stage);
    }

    /// <summary>
    /// 设置人物操作阶段
    /// </summary>
    /// <param name="stage"></param>
    public void SetActorOpertionActionStage(Actor_OperActionStage stage)
    {
        _actorCheckStage = stage;
    }

    /// <summary>
    /// 敲打人物卡
    /// </summary>
    /// <param name="actorCardID"></param>
    public void HitActorBox(int actorCardID)
    {
        // An unactivated card is rejected before any stage logic, so the stage and the armed
        // handlers stay as they are.
        if (!Activate.ActivateManager.Instance.IsActived(actorCardID.ToString()))
        {
            DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "该卡片未激活\n请到激活系统激活该卡片！");
            return;
        }

        switch (_actorCheckStage)
        {
            case Actor_OperActionStage.ScanModel:
                // In the scan stage the hero is spawned only when the one-second aside fires; then
                // actor tracking stops, the waiting tip shows and ready is sent.
                BattleUIManager.GetBattleUiManager.SetAside(1015, 1.0f, () =>
                 {
                     LoadActorModel(actorCardID);

                     //关闭角色卡识别
                     StopCheckActorStatus();

                     //提示玩家等待对方玩家加载完毕
                     BattleUIManager.GetBattleUiManager.SetTips("您已准备就绪，等待对方玩家准备...");
                     //向服务器发送玩家已加载完毕，等待对方玩家加载完毕
                     Global.Instance.currRoom.battleClient.SendReady();
                 });
                break;
            case Actor_OperActionStage.OperActionSure:
                // Unity's bool check skips the cast when there is no controlled actor, and actor
                // tracking then stays armed.
                if (SolreTor.Actor.MyCtrlActor)
                {
                    SolreTor.Actor.MyCtrlActor.actorCombat.ExecuteSkill(_curSkillId.ToString());
                    //停止角色识别
                    StopCheckActorStatus();
                }
                break;
            case Actor_OperActionStage.OperActionBack:
                if (SolreTor.Actor.MyCtrlActor)
                {
                    Debug.LogError(">>>>>>角色卡移到角色区");
                    // The flag is set only when a controlled actor exists, but CheckAllBack runs
                    // either way.
                    _isInActor = true;
                }
                CheckAllBack();
                break;
            case Actor_OperActionStage.Null:
                break;
        }
    }

    /// <summary>
    /// 关闭角色识别状态
    /// </summary>
    public void StopCheckActorStatus()
    {
        // Only disarms the handlers; their layer and stored collider are reset by the next Start
        // call.
        ActorTrackableEventHandler[] arry;
        arry = _actorImageTargets_Obj.transform.GetComponentsInChildren<ActorTrackableEventHandler>();
        for (int i = 0; i < arry.Length; ++i)
        {
            arry[i]._positionCheck = false;
        }

        SetActorOpertionActionStage(Actor_OperActionStage.Null);
    }

    #region 加载人物卡
    /// <summary>
    /// 加载人物卡
    /// </summary>
    /// <param name="actorID"></param>
    void LoadActorModel(int actorID)
    {
        string actorModelPath = "Prefabs/Battle/Actor/" + actorID;
        // Example: id 7 spawns "Prefabs/Battle/Actor/7" at the world origin through the network
        // manager.
        BUNetManager.Instance.CreateLocalPlayer(actorModelPath, Vector3.zero, Quaternion.identity);
    }
    #endregion

    #region 关闭识别架
    public void StartCheckSkillTrackerStatus(Skill_OperActionStage stage)
    {
        Debug.Log("Tracker:Enable Stager:" + stage);

        // The scan and move-back stages both check the discard area; only Null, and any other
        // value, checks "SKILLFIELD".
        string layerName = string.Empty;
        switch (stage)
        {
            case Skill_OperActionStage.ScanSkill:
                layerName = "DISCARDFIELD";
                break;
            case Skill_OperActionStage.OperKillBack:
                layerName = "DISCARDFIELD";
                break;
            case Skill_OperActionStage.Null:
                layerName = "SKILLFIELD";
                break;
            default:
                layerName = "SKILLFIELD";
                break;
        }

        SkillCardTrackableEventHandler[] arry;
        arry = _skillImageTargets_Obj.transform.GetComponentsInChildren<SkillCardTrackableEventHandler>();
        for (int i = 0; i < arry.Length; ++i)
        {
            arry[i]._positionCheck = true;
            arry[i]._checkLayerName = layerName;
            arry[i]._hit_boxCollider = null;
        }
        SetSkillOpertionActionStage(stage);
    }

    /// <summary>
    /// 设置技能操作阶段
    /// </summary>
    /// <param name="stage"></param>
    public void SetSkillOpertionActionStage(Skill_OperActionStage stage)
    {
        _skillCheckStage = stage;
    }

    /// <summary>
    /// 敲打技能卡
    /// </summary>
    /// <param name="skillCardID"></param>
    public void HitSkillCardBox(int skillCardId)
    {
        if (!Activate.ActivateManager.Instance.IsActived(skillCardId.ToString()))
        {
            DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "该卡片未激活\n请到激活系统激活该卡片！");
            return;
        }



        switch (_skillCheckStage)
        {
            case Skill_OperActionStage.ScanSkill:
                // The battle deck holds at most five distinct ids. Example: with {1,2,3,4,5}
                // listed, id 6 returns here while id 3 passes without being added again.
                if (BattleFightData.GetBattleFightDataManager.BattleSkillCardList.Contains(skillCardId) == false && BattleFightData.GetBattleFightDataManager.BattleSkillCardList.Count >= 5)
                {
                    return;
                }
                else if (BattleFightData.GetBattleFightDataManager.BattleSkillCardList.Contains(skillCardId) == false)
                {
                    BattleFightData.GetBattleFightDataManager.BattleSkillCardList.Add(skillCardId);
                }
                //检测当前技能卡是否使用过
                if (!BattleFightData.GetBattleFightDataManager.UsedSkillCardLsit.Contains(skillCardId))
                {
                    // The first use of an id records it in the used list and goes on to cast.
                    BattleFightData.GetBattleFightDataManager.UsedSkillCardLsit.Add(skillCardId);
                }
                else
                {
                    // A used card passes again only when GetOneCardBack has set the skip flag; the
                    // flag is cleared, so the next reuse is refused.
                    if (BattleManager.GetBattleManager._isSkipSkillCard)
                    {
                        BattleManager.GetBattleManager._isSkipSkillCard = false;
                    }
                    else
                    {
                        return;
                    }
                }

                //关闭该阶段的相机卡牌识别
                StopCheckSkillStatus();
                // Kept for the OperActionSure cast in HitActorBox and for matching the returned
                // card in OperKillBack.
                _curSkillId = skillCardId;

                //将当前技能卡加入到技能使用区
                BattleFightData.GetBattleFightDataManager.MySurplusCardCount--;
                // The remaining count has already dropped by one; the UI and the opponent are
                // updated from that value.
                Debug.LogError("当前使用的技能id=" + _curSkillId + " 技能卡数量=" + BattleFightData.GetBattleFightDataManager.MySurplusCardCount);
                //更新UI显示
                BattleUIManager.GetBattleUiManager.UpdateMyCard();
                //发送当前战斗卡牌数量
                Global.Instance.currRoom.battleClient.SendCardCount();

                //让角色召唤技能
                if (SolreTor.Actor.MyCtrlActor)
                {
                    // The skill is cast straight from the scan; with no controlled actor the cast
                    // is skipped, but the card still counts as used.
                    SolreTor.Actor.MyCtrlActor.actorCombat.ExecuteSkill(_curSkillId.ToString());
                }

                break;

            case Skill_OperActionStage.OperKillBack:
                // Only the card that was just cast counts as returned; any other skill card is
                // ignored.
                if (_curSkillId != skillCardId)
                {
                    return;
                }

                BattleFightData.GetBattleFightDataManager.MyDisCardCount++;
                Debug.Log(">>>>>>>>>>技能卡已经移到废弃区,废弃区卡牌数量=" + BattleFightData.GetBattleFightDataManager.MyDisCardCount);
                // Sets the skill half of the pair that CheckAllBack waits for.
                _isInSkill = true;
                CheckAllBack();
                break;
            case Skill_OperActionStage.Null:
                break;
        }
    }

    /// <summary>
    /// 停止技能卡识别 
    /// </summary>
    public void StopCheckSkillStatus()
    {
        SkillCardTrackableEventHandler[] arry;
        arry = _skillImageTargets_Obj.transform.GetComponentsInChildren<SkillCardTrackableEventHandler>();
        for (int i = 0; i < arry.Length; ++i)
        {
            arry[i]._positionCheck = false;
        }
        SetSkillOpertionActionStage(Skill_OperActionStage.Null);
    }
    #endregion

    #region 校验移回状态
    /// <summary>
    /// 校验移回状态
    /// </summary>
    void CheckAllBack()
    {
        // The turn ends only when both cards are back. The transition is requested before both
        // trackers are disarmed and the flags cleared for the next turn. With only the actor card
        // back, the aside and tip 1006 are shown; with only the skill card back, nothing happens.
        if (_isInSkill && _isInActor)
        {
            //切换为回合结束
            BattleManager.GetBattleManager.SetPerformTransition(EVRITRO.BattleState.Battle_MyBout_End);

            //关闭闯关卡和技能卡的识别追踪
            StopCheckActorStatus();
            StopCheckSkillStatus();

            _isInSkill = false;
            _isInActor = false;
        }
        else if (_isInActor)
        {
            BattleUIManager.GetBattleUiManager.SetAside(1015, 1, () =>
            {
                BattleUIManager.GetBattleUiManager.SetTips(1006);
            });
        }
    }
    #endregion

    public bool CheckVirtualButtonPess()
    {
        bool isPressed = false;
        // Reads the button's Pressed state at the moment of the call.
        if (_VirtualButton.Pressed)
        {
            isPressed = true;
        }
        return isPressed;
    }

    /// <summary>
    /// Payload [0] true means the skill finished and requests Battle_BackByMyBout; false leaves the
    /// phase unchanged.
    /// </summary>
    public void SkillFinish(params object[] parameters)
    {
        //技能使用完毕
        if ((bool)parameters[0])
        {
            //回到本阶段
            BattleManager.GetBattleManager.SetPerformTransition(EVRITRO.BattleState.Battle_BackByMyBout);
        }
    }

    /// <summary>
    /// 敌方丢弃卡
    /// </summary>
    /// <param name="parameters"></param>
    public void ThrowEnemyCard(params object[] parameters)
    {
        // Acts only when [0] is false. Example: remaining 4 and discard 1 become 3 and 2, and the
        // new count is sent to the opponent.
        if (!(bool)parameters[0])
        {
            BattleFightData.GetBattleFightDataManager.MySurplusCardCount--;
            BattleFightData.GetBattleFightDataManager.MyDisCardCount++;

            BattleUIManager.GetBattleUiManager.UpdateMyCard();
            Global.Instance.currRoom.battleClient.SendCardCount();
        }
    }

    /// <summary>
    /// 敌方取回卡
    /// </summary>
    /// <param name="parameters"></param>
    public void GetOneCardBack(params object[] parameters)
    {
        if ((bool)parameters[0])
        {
            // Example: remaining 3 and discard 2 give a total of 5; 3 <= 4, so one card comes back
            // to 4 and 1. With discard 0, remaining equals the total and nothing changes.
            int totalCardCount = BattleFightData.GetBattleFightDataManager.MySurplusCardCount + BattleFightData.GetBattleFightDataManager.MyDisCardCount;
            //当前还可以拿卡
            if (BattleFightData.GetBattleFightDataManager.MySurplusCardCount <= (totalCardCount - 1))
            {
                // Lets HitSkillCardBox accept one skill card that was already used.
                BattleManager.GetBattleManager._isSkipSkillCard = true;

                BattleFightData.GetBattleFightDataManager.MySurplusCardCount++;
                BattleFightData.GetBattleFightDataManager.MyDisCardCount--;
                BattleUIManager.GetBattleUiManager.UpdateMyCard();
                Global.Instance.currRoom.battleClient.SendCardCount();
            }
        }
    }

    #region 播放场景粒子效果
    public void SetSceneEff(bool isPlaye)
    {
        if (isPlaye)
        {
            // Needs a first child with a ParticleSystem somewhere under it; GetChild(0) throws
            // when the transform has no children.
            _sceneControlTransform.GetChild(0).GetComponentInChildren<ParticleSystem>().Play();
        }
        else
        {
            _sceneControlTransform.GetChild(0).GetComponentInChildren<ParticleSystem>().Stop();
        }
    }
    #endregion

    #region 播放角色粒子效果
    public void SetActorEff(bool isPlaye)
    {
        if (isPlaye)
        {
            _actorControlTransform.GetChild(0).GetComponentInChildren<ParticleSystem>().Play();
        }
        else
        {
            _actorControlTransform.GetChild(0).GetComponentInChildren<ParticleSystem>().Stop();
        }
    }
    #endregion

    #region 播放搜索属性粒子效果
    public void SetSureEff(bool isPlaye)
    {
        if (isPlaye)
        {
            // Unlike the scene, actor and discard versions, this searches the whole transform,
            // itself included, not just its first child.
            _sureControlTransform.GetComponentInChildren<ParticleSystem>().Play();
        }
        else
        {
            _sureControlTransform.GetComponentInChildren<ParticleSystem>().Stop();
        }
    }
    #endregion

    #region 播放搜索技能粒子效果
    public void SetSkillEff(bool isPlaye)
    {
        if (isPlaye)
        {
            _skillControlTransform.GetComponentInChildren<ParticleSystem>().Play();
        }
        else
        {
            _skillControlTransform.GetComponentInChildren<ParticleSystem>().Stop();
        }
    }
    #endregion

    #region 播放技能墓地粒子效果
    public void SetDisEff(bool isPlaye)
    {
        if (isPlaye)
        {
            _DiscardControlTransform.GetChild(0).GetComponentInChildren<ParticleSystem>().Play();
        }
        else
        {
            _DiscardControlTransform.GetChild(0).GetComponentInChildren<ParticleSystem>().Stop();
        }
    }
    #endregion
}
