/*
 * Holds a serializable float interval, inclusive at both ends: Min 2, Max 5 accepts 2 and 5.
 */
using System;
using UnityEngine;

namespace MeltaRa.Utillities
{
    [Serializable]
    public class Range
    {
        public float Min;
        public float Max;
        public bool WithinRange(float value)
        {
            return Min <= value && Max >= value;
        }



    }
} // namespace
