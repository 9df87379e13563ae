/*
 * Turns the outcome of a three-hand game into a random integer between min and max. Winning favors
 * the upper half of the range, losing favors the lower half, and a tie splits the two evenly.
 */
using SolreTor;

namespace Room {
    public class Skill_Utils {
        internal enum FGResult {
            Win, Lose, Tie
        }
        /// <summary>
        /// Example with min 10 and max 20: mid is 15; a win gives 15..19 eight times in ten and
        /// 10..14 otherwise, because the integer Random.Range excludes its upper bound.
        /// </summary>
        internal static int GetValueByFGResult(string myFinger,string otherFinger,int min,int max) {
            FGResult result = GetFingerGuessingResult(myFinger,otherFinger);
            // Truncation rounds the midpoint down: min 0 and max 5 give a mid of 2.
            int mid =(int) (min + ( max - min ) * 0.5f);
            int value = mid;
            switch ( result ) {
                case FGResult.Win:
                    // Range(0,10) yields 0..9, so "< 2" is a 20% chance; a tie uses "< 5", which
                    // is 50%.
                    if ( UnityEngine.Random.Range(0, 10) < 2 ) {
                        value = UnityEngine.Random.Range(min, mid);
                    } else {
                        value = UnityEngine.Random.Range(mid, max);
                    }
                    break;
                case FGResult.Lose:
                    if ( UnityEngine.Random.Range(0, 10) < 2 ) {
                        value = UnityEngine.Random.Range(mid, max);
                    } else {
                        value = UnityEngine.Random.Range(min, mid);
                    }
                    break;
                case FGResult.Tie:
                    if ( UnityEngine.Random.Range(0, 10) < 5 ) {
                        value = UnityEngine.Random.Range(mid, max);
                    } else {
                        value = UnityEngine.Random.Range(min, mid);
                    }
                    break;
            }
            return value;
        }

        private static FGResult GetFingerGuessingResult(string myFinger,string otherFinger) {
            // Both inputs are trimmed; each hand beats exactly one other hand and loses to the
            // third.
            switch ( myFinger.Trim() ) {
                case "石头":
                    switch ( otherFinger.Trim() ) {
                        case "石头":
                            return FGResult.Tie;
                        case "剪刀":
                            return FGResult.Win;
                        case "布":
                            return FGResult.Lose;
                    }
                    break;
                case "剪刀":
                    switch ( otherFinger.Trim() ) {
                        case "石头":
                            return FGResult.Lose;
                        case "剪刀":
                            return FGResult.Tie;
                        case "布":
                            return FGResult.Win;
                    }
                    break;
                case "布":
                    switch ( otherFinger.Trim() ) {
                        case "石头":
                            return FGResult.Win;
                        case "剪刀":
                            return FGResult.Lose;
                        case "布":
                            return FGResult.Tie;
                    }
                    break;
            }

            // Any unrecognized string on either side is scored as a tie; a null argument would
            // throw at Trim.
            return FGResult.Tie;
        }
    }
}
