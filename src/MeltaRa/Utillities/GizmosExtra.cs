using UnityEngine;

namespace MeltaRa.Utillities
{
    public static class GizmosExtra
    {
        /// <summary>
        /// Draws the circle.
        /// </summary>
        /// <param name="position">Position.</param>
        /// <param name="up">Up.</param>
        /// <param name="size">Size.</param>
        /// <param name="divisions">Divisions.</param>
        public static void GizmosDrawCircle(Vector3 position, Vector3 up, float size, int divisions) {
            // Start from world forward scaled by size, turned as world up turns onto up (so it is
            // square to up), then swing it around up by 360/divisions per step; e.g. divisions 4
            // gives 90° steps, a square.
            Vector3 other = Quaternion.FromToRotation(Vector3.up, up) * (Vector3.forward * (size));
            // With divisions zero or negative the loop never runs, so nothing is drawn and no
            // division happens.
            for (int i = 0; i < divisions; i++) {
                Vector3 next = Quaternion.AngleAxis(360f / divisions, up) * other;

                Gizmos.DrawLine(position + other, position + next);

                other = next;
            }
        }

        /// <summary>
        /// Draws the gizmos arrow.
        /// </summary>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        /// <param name="arrowSize">Arrow size.</param>
        public static void GizmosDrawArrow(Vector3 from, Vector3 to, float arrowSize) {
            Gizmos.DrawLine(from, to);

            var direction = to - from;
            direction = direction.normalized * arrowSize;
            // Both head strokes are turned about world Z, so they spread in the XY plane; a
            // zero-length arrow collapses them onto the tip.
            Gizmos.DrawLine(to, to - (Quaternion.Euler(0, 0, 45) * direction));
            Gizmos.DrawLine(to, to - (Quaternion.Euler(0, 0, -45) * direction));
        }
    }
}
