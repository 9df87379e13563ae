/*
 * Plain holder for a voice clip's id and duration. Both are stored as strings, so the duration
 * must be parsed before it is used as a number.
 */
using UnityEngine;

public class BattleTisMuiscData
{
    private string id;
    private string sec;

    /// <summary>
    /// 语音唯一Id
    /// </summary>
    public string Id
    {
        get { return id; }
        set { id = value; }
    }

    /// <summary>
    /// 语音时长 单位秒
    /// </summary>
    public string Sec
    {
        get { return sec; }
        set { sec = value; }
    }
}
