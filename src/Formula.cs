/*
 * Converts levels to experience. LevelToExp gives the total at which a level starts (level 3 gives
 * 150), and NeedExpToUpgrade gives the step into a level (level 3 gives 100), which matches 150
 * minus level 2's 50.
 */
using UnityEngine;

public class Formula  {

    /// <summary>
    /// 等级转积分
    /// </summary>
    public static int LevelToExp(int level)
    {
        return level * (level - 1) * 25;
    }

    /// <summary>
    /// 从当前等级升一级需要的积分
    /// </summary>
    public static int NeedExpToUpgrade(int nextLevel)
    {
        return nextLevel * 50 - 50;
    }

    
}
