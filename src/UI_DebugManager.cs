/*
 * Debug panel buttons that act on the battle only when BattleManager is in the matching state. The
 * actor and skill scans rebuild the _content list with one UI_DebugSelectItem per hard-coded ID.
 * Those items report chosen skills back through SetTextDebug, which appends them to a running text
 * line.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using EVRITRO;

public class UI_DebugManager : MonoBehaviour {

    public GameObject _selectItem;
    public Transform _content;
    /// <summary>
    /// Fixed ID lists; each scan creates exactly one item per entry, so 10 actor items or 21 skill
    /// items.
    /// </summary>
    List<int> actorList = new List<int> { 1001, 1003, 1005, 1006, 1007, 1008, 1010, 1014, 1016, 1018 };
    List<int> skillList = new List<int> { 2001, 2002, 2003, 2004, 2005 , 2006,2007,2008,2009,2010,
                                          2011,2012,2013,2014,2015,2016,2017,2018,2019,2020,2021};
    public void Btn_ScanScene()
    {
        if (BattleManager.GetBattleManager.GetBattleSystem.CurrentState == BattleState.Battle_ScanScene)
            BattleManager.GetBattleManager._playerControl.HitSceneBox(0);
    }
    public void Btn_ScanActor()
    {

        if (BattleManager.GetBattleManager.GetBattleSystem.CurrentState == BattleState.Battle_ScanActor)
        {
            // Destroy is deferred until the end of the frame, so childCount and the indices stay
            // stable while this loop runs.
            for (int i = 0; i < _content.childCount; i++)
            {
                Destroy(_content.GetChild(i).gameObject);
            }
            for (int i = 0; i < actorList.Count; i++)
            {
                GameObject item = Instantiate(_selectItem);
                // SetParent keeps the world position by default, so local position, rotation and
                // scale are reset to sit the item at the content origin.
                item.transform.SetParent(_content);
                item.transform.localPosition = Vector3.zero;
                item.transform.localRotation = Quaternion.identity;
                item.transform.localScale = Vector3.one;
                item.GetComponent<UI_DebugSelectItem>().Actor(actorList[i]);
            }
        }

    }
    public void Btn_ScanSkill()
    {
        if (BattleManager.GetBattleManager.GetBattleSystem.CurrentState == BattleState.Battle_ScanSkill)
        {
            for (int i = 0; i < _content.childCount; i++)
            {
                Destroy(_content.GetChild(i).gameObject);
            }
            for (int i = 0; i < skillList.Count; i++)
            {
                GameObject item = Instantiate(_selectItem);
                item.transform.SetParent(_content);
                item.transform.localPosition = Vector3.zero;
                item.transform.localRotation = Quaternion.identity;
                item.transform.localScale = Vector3.one;
                item.GetComponent<UI_DebugSelectItem>().Skill(skillList[i]);
            }
        }
    }
    public void Btn_ExecuteSkill()
    {
    }
    public void Btn_MyBack()
    {
    }
    public void Btn_Remove()
    {
        // Acts only in state Battle_EnemyBout_End, and then asks BattleManager to move to
        // Battle_Remove.
        if(BattleManager.GetBattleManager.GetBattleSystem.CurrentState == BattleState.Battle_EnemyBout_End)
            BattleManager.GetBattleManager.SetPerformTransition(BattleState.Battle_Remove); 
    }


    /// <summary>
    /// Never cleared, so entries pile up: after reports of 2001 and 2003 the text reads the prefix
    /// followed by ",2001,2003".
    /// </summary>
    StringBuilder sb = new StringBuilder("技能输出：");
    public void SetTextDebug(string str)
    {
        sb.Append(",");
        sb.Append(str);
        _debug_tx.text = sb.ToString();
    }

    public UnityEngine.UI.Text _debug_tx;
}
