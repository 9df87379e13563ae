/*
 * One entry in the debug list, labelled with an actor or skill ID. Clicking it forwards the ID to
 * the player control if the battle is in the matching scan state.
 */
using UnityEngine;
using EVRITRO;
using UnityEngine.UI;

public class UI_DebugSelectItem : MonoBehaviour {

    public Text _text;
    public Button _button;
    int _actorID;
    int _skillID;
    public void Actor(int id)
    {
        _actorID = id;
        _text.text = _actorID.ToString();
    }
    void Start()
    {
        // Start always registers ListActor and Skill adds ListSkill as well, so a skill item
        // carries both handlers and the state checks decide which one acts.
        _button.onClick.AddListener(ListActor);
    }
    void ListActor()
    {
        Debug.LogError("创建角色 _actorID=" + _actorID);    
        if(BattleManager.GetBattleManager.GetBattleSystem.CurrentState == BattleState.Battle_ScanActor)
            BattleManager.GetBattleManager._playerControl.HitActorBox(_actorID);
    }


    public void Skill(int id)
    {
        _skillID = id;
        _text.text = _skillID.ToString();
        _button.onClick.AddListener(ListSkill);
    }
    void ListSkill()
    {
        if (BattleManager.GetBattleManager.GetBattleSystem.CurrentState == BattleState.Battle_ScanSkill)
        {
            BattleManager.GetBattleManager._playerControl.HitSkillCardBox(_skillID);
            transform.GetComponentInParent<UI_DebugManager>().SetTextDebug(_skillID.ToString());
        }
    }




}
