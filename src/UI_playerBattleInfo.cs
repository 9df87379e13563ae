/*
 * Player panel for the battle, showing the nickname, head photo, round, card count and the actor's
 * HP, attack, defence and recovery. Buffs are kept in three lists, one per stat. Every add or
 * remove rebuilds that stat's row of icon items from its list, so the lists, not the child
 * objects, hold the state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UI_playerBattleInfo : MonoBehaviour
{


    //玩家选手头像和名称
    public Text _nickName_tx;
    public Image _headImage_img;
    public Text _round_tx;
    public UI_CardCountControl _uiCardCountControl;

    //角色信息
    public Text _actorName_tx;
    public Text _actorHp_tx;
    public Image _actorHP_img;
    public BSlider _HP_BSlider;
    public Text _actorAtk_tx;
    public Image _atc_img;
    public Text _actorDef_tx;
    public Image _def_img;
    public Text _actorRec_tx;
    public Image _rec_img;

    public Transform _atkBuffTransform;
    public Transform _defBuffTransform;
    public Transform _resBuffTransform;

    /// <summary>
    /// Insertion order is kept and duplicates are allowed; each list mirrors the icon row under the
    /// matching transform.
    /// </summary>
    private List<BuffStruct> atkBuffList = new List<BuffStruct>();
    private List<BuffStruct> defBuffList = new List<BuffStruct>();
    private List<BuffStruct> resBuffList = new List<BuffStruct>();

    /// <summary>
    /// The icon and sec strings are passed unchanged to UI_BuffItem.Init for display.
    /// </summary>
    struct BuffStruct
    {
        public string icon;
        public string sec;
        public BuffStruct(string _icon, string _sec)
        {
            icon = _icon;
            sec = _sec;
        }
    }

    void Start()
    {

    }

    /// <summary>
    /// 初始化玩家信息
    /// </summary>
    public void InitPlayerDate(Room.PlayerInfo playerinfo)
    {
        _nickName_tx.text = playerinfo.userNickname;
        playerinfo.SetPhoto(_headImage_img);
    }

    /// <summary>
    /// 设置英雄数据
    /// </summary>
    public void SetHeroInfo(object[] parameters)
    {
        // Index 0 is not read; entries 1 to 5 must be boxed ints, because the casts unbox them,
        // and they hold max HP, current HP, attack, defence and recovery.
        int hpMax = (int)parameters[1];
        int hpCur = (int)parameters[2];
        int atk = (int)parameters[3];
        int def = (int)parameters[4];
        int res = (int)parameters[5];
        // Float division gives the HP fraction, e.g. 250 of 1000 gives 0.25.
        _HP_BSlider.value = (float)hpCur / (float)hpMax;
        _actorHp_tx.text = hpCur.ToString();
        // Stats are capped at 1000 for both the text and the bar, with no lower bound. E.g. attack
        // 1500 shows 1000 with a full bar; attack 400 shows 400 and fills 0.4.
        atk = atk > 1000 ? 1000 : atk;
        def = def > 1000 ? 1000 : def;
        res = res > 1000 ? 1000 : res;
        _actorAtk_tx.text = "攻击：" + atk.ToString();
        _atc_img.fillAmount = atk / 1000.0f;
        _actorDef_tx.text = "防御：" + def.ToString();
        _def_img.fillAmount = def / 1000.0f;
        _actorRec_tx.text = "回复：" + res.ToString();
        _rec_img.fillAmount = res / 1000.0f;
    }

    /// <summary>
    /// 更新轮次
    /// </summary>
    /// <param name="curround"></param>
    public void UpdateMyRound(int curround)
    {
        _round_tx.text = string.Format("第{0}轮", curround);
    }

    /// <summary>
    /// 更新剩余招式卡数量
    /// </summary>
    /// <param name="count"></param>
    public void UpdateMyCard(int count)
    {
        _uiCardCountControl.SetCardCount(count);
    }


    /// <summary>
    /// 添加或移除Buff
    /// </summary>
    public void SetBuff(int buffType, bool isAdd,string icon,string sec)
    {
        // Types 1, 2 and 3 select attack, defence and recovery; any other value changes nothing
        // and rebuilds no row.
        switch (buffType)
        {
            case 1:   //增加攻击Buff
                if (isAdd)
                {
                    BuffStruct buff = new BuffStruct(icon, sec);
                    // Added even if the same icon is already present, so two equal buffs show two
                    // items.
                    atkBuffList.Add(buff);
                    Debug.LogError(gameObject.name + "》》》增加攻击buff" + buff.icon);
                }
                else
                {
                    //移除Buff
                    for (int i = atkBuffList.Count - 1; i >= 0; i--)
                    {
                        // Scanning from the end removes only the most recently added entry with
                        // that icon, one per call; if none matches, the list is unchanged but the
                        // row is still rebuilt.
                        if (atkBuffList[i].icon == icon)
                        {
                            atkBuffList.RemoveAt(i);
                            Debug.LogError(gameObject.name +  "》》》移除攻击buff" + icon);
                            break;
                        }

                    }
                }
                Debug.LogError(gameObject.name + "攻击buff数量=" + atkBuffList.Count);
                UpdateBuff(_atkBuffTransform, atkBuffList);
                break;
            case 2: //增加防御Buff
                if (isAdd)
                {
                    BuffStruct buff = new BuffStruct(icon, sec);
                    defBuffList.Add(buff);
                }
                else
                {
                    for (int i = defBuffList.Count - 1; i >= 0; i--)
                    {
                        if (defBuffList[i].icon == icon)
                        {
                            defBuffList.RemoveAt(i);
                            break;
                        }

                    }
                }
                UpdateBuff(_defBuffTransform, defBuffList);
                break;
            case 3: //增加回复
                if (isAdd)
                {
                    BuffStruct buff = new BuffStruct(icon, sec);
                    resBuffList.Add(buff);
                }
                else
                {
                    for (int i = resBuffList.Count - 1; i >= 0; i--)
                    {
                        if (resBuffList[i].icon == icon)
                        {
                            resBuffList.RemoveAt(i);
                            break;
                        }

                    }
                }
                UpdateBuff(_resBuffTransform, resBuffList);
                break;

        }
    }


    /// <summary>
    /// Old children are destroyed first, which Unity defers to the end of the frame, so the index
    /// loop sees a stable childCount. Then one Buff_item prefab per list entry is loaded from
    /// Resources and attached.
    /// </summary>
    void UpdateBuff(Transform gird, List<BuffStruct> bufflist)
    {
        //销毁所有        
        for (int i = 0; i < gird.childCount; i++)
        {
            Destroy(gird.GetChild(i).gameObject);
        }

        for (int i = 0; i < bufflist.Count; i++)
        {
            GameObject temp = Instantiate(Resources.Load("Prefabs/Battle/UI/Buff_item")) as GameObject;
            // SetParent keeps the world position by default, so the local transform values are
            // reset to place the item at the grid origin.
            temp.transform.SetParent(gird);
            temp.transform.localPosition = Vector3.zero;
            temp.transform.localRotation = Quaternion.identity;
            temp.transform.localScale = Vector3.one;
            temp.GetComponent<UI_BuffItem>().Init(bufflist[i].icon,bufflist[i].sec);
        }
    }
}
