/*
 * Keeps a list of skill card objects and can arm or disarm every skill tracker handler under one
 * container. The list accepts duplicates, and removal drops only the first match.
 */
using UnityEngine;
using System.Collections.Generic;
    
public class SkillCardManager : MonoBehaviour
{
    /// <summary>
    /// 技能卡槽
    /// </summary>
    public GameObject _skillTargets;

    public List<GameObject> _skillCardList = new List<GameObject>();
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// 开启或关闭技能扫面识别状态
    /// </summary>
    /// <param name="boolean"></param>
    public void SetSkillTrackableEventHandlerInChilds(bool boolean)
    {
        int count = _skillTargets.transform.childCount;
        SkillCardTrackableEventHandler[] arry;
        // Handlers on inactive children are skipped, since GetComponentsInChildren excludes them
        // by default.
        arry = _skillTargets.transform.GetComponentsInChildren<SkillCardTrackableEventHandler>();
        for (int i = 0; i < arry.Length; ++i)
        {
            arry[i]._positionCheck = boolean;
        }
    }

    public void AddSkillCard(GameObject obj)
    {
        _skillCardList.Add(obj);
    }

    public void DeleteSkillCard(GameObject obj)
    {
        // Removing an object that is not listed does nothing.
        _skillCardList.Remove(obj);
    }

}
