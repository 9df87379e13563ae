/*
 * Value type for one hit: damage type, skill number, damage amount and penetration.
 */
using UnityEngine;

public struct HurtData
{
    public enum Type
    {
        Normal,
        Physical,
        Magical,
        Real
    }

    public Type type;
    public int skillNum;
    public int damage;
    public int penetration;
}
