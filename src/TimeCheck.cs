/*
 * Reports whether the local clock has reached a fixed activation date, counting that exact moment
 * as active.
 */
using System;
using UnityEngine;

public class TimeCheck
{
    public static bool IsInActiveTime
    {
        get
        {
            DateTime now = DateTime.Now;
            DateTime activeTime = new DateTime(2016, 7, 26);
            return DateTime.Compare(now, activeTime) >= 0;
        }
    }
}
