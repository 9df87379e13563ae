/*
 * Holds the match counters for both sides in one component that the rest of the battle code
 * reaches through the static accessor: rounds, bouts, remaining and discarded cards, the skill
 * card lists and the over flag. The properties pass values straight through to fields, with no
 * checks or events, so whatever is assigned is stored as is.
 */
using UnityEngine;
using System.Collections.Generic;


public class BattleFightData : MonoBehaviour
{
    static BattleFightData _battleFightData = null;

    private int _curRound = 0;
    private int _myCurBout = 0;
    private int _opponentCurBout = 0;
    private int _curAllBout = 0;

    private int _myRound = 0;
    private int _mySurplusCardCount = 0;
    private int _myDisCardCount = 0;

    private int _enemyRound = 0;
    private int _enemyBount = 0;
    private int _enemySurplusCardCount = 0;

    public List<int> BattleSkillCardList = new List<int>();
    public List<int> UsedSkillCardLsit = new List<int>();


    private bool _isOver = false;

    public static BattleFightData GetBattleFightDataManager
    {
        get
        {
            // Creates a GameObject carrying this component when none exists. Unity's bool test
            // also treats a destroyed instance as missing, so after destruction a fresh one is
            // made with every counter back at zero.
            if (!_battleFightData)
            {
                GameObject go = new GameObject("BattleFightData");
                _battleFightData = go.AddComponent<BattleFightData>();
            }
            return _battleFightData;
        }
    }

    public int MyCurBout
    {
        get { return _myCurBout; }
        set { _myCurBout = value; }
    }
    public int OpponentCurBout
    {
        get { return _opponentCurBout; }
        set { _opponentCurBout = value; }
    }
    /// <summary>
    /// Clears both sides' bout counters together and leaves rounds and card counts unchanged.
    /// </summary>
    public void RestPlayerBout()
    {
        MyCurBout = 0;
        OpponentCurBout = 0;
    }

    public int MyRound
    {
        get { return _myRound; }
        set { _myRound = value; }
    }

    public int MySurplusCardCount
    {
        get { return _mySurplusCardCount; }
        set { _mySurplusCardCount = value; }
    }

    public int EnemyRound
    {
        get { return _enemyRound; }
        set { _enemyRound = value; }
    }

    public int EnemySurplusCardCount
    {
        get { return _enemySurplusCardCount; }
        set { _enemySurplusCardCount = value; }
    }

    public int MyDisCardCount
    {
        get { return _myDisCardCount; }
        set { _myDisCardCount = value; }
    }

    public int EnemyBount
    {
        get { return _enemyBount; }
        set { _enemyBount = value; }
    }
    public bool IsOver
    {
        get { return _isOver; }
        set { _isOver = value; }
    }
}
