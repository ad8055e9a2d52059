/*
 * Moves along a smooth curve through given points: Interp turns a parameter in [0,1] into a point
 * on piecewise cubic Bezier segments, MoveOnPath advances that parameter and a position each
 * frame, and GizmoDraw draws the curve and its handles.
 */
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.MathUtils
{
    public class Curve
    {
        public static Vector3 MoveOnPath(Vector3[] pts, Vector3 currentPosition, ref float pathPosition, out float distanceToGoal, out int lowerIdx, float distanceLeft = 1.0f, float smoothnessFactor = 100f, float goalAheadDistance = 0.1f)
        {
            // distanceLeft arrives as a speed and becomes this frame's budget, e.g. 2 per second
            // at 0.05 s gives 0.1.
            distanceLeft *= Time.deltaTime;
            pathPosition = Mathf.Clamp01(pathPosition);
            var goalPosition = Interp(pts, pathPosition, out lowerIdx);
            // Pushes the goal ahead until it lies beyond the budget plus goalAheadDistance or the
            // path end is reached.
            while ((distanceToGoal = (goalPosition - currentPosition).magnitude) <= distanceLeft + goalAheadDistance &&
                   pathPosition < 1)
            {
                if (distanceLeft >= distanceToGoal)
                {
                    currentPosition = goalPosition;
                    distanceLeft -= distanceToGoal;
                }

                // Each step adds 1/smoothnessFactor to the parameter, e.g. 0.01 for the default
                // 100, so 100 steps span the path.
                var pathD = 1f/smoothnessFactor;
                pathPosition = Mathf.Clamp01( pathPosition + pathD);

                goalPosition = Interp(pts, pathPosition, out lowerIdx);
            }


            // Any unspent budget moves the position straight toward the last goal.
            if(distanceLeft != 0f)
                currentPosition = Vector3.MoveTowards(currentPosition, goalPosition, distanceLeft);

            return currentPosition;
        }

        private static Vector3 SetYto0(Vector3 v)
        {
            v.y = 0f;
            return v;
        }

        public static Vector3 Interp(Vector3[] pts, float t, out int lowerIdx)
        {
            var numSections = pts.Length - 1;
            // With 5 points there are 4 sections: t = 0.6 gives 2.4, so section 2 with u = 0.4,
            // while t = 1 is clamped to section 3 with u = 1.
            int currPt = Mathf.Min(Mathf.FloorToInt(t*numSections), numSections - 1);
            float u = t*numSections - currPt;

            var a = pts[currPt];
            var b = pts[currPt + 1];

            var d = (a - b).magnitude;
            d *= 0.2f;

            // Before the first or after the last point, the missing neighbour is mirrored across
            // the end point.
            var a1 = currPt == 0 ? a + (a - b) : pts[currPt - 1];
            var b2 = currPt == pts.Length - 2 ? b + (b - a) : pts[currPt + 2];


            // Handles sit 0.2 of the segment length from each end, along the line joining the
            // neighbouring points, so adjacent segments share tangent directions.
            var p_c1 = a + d * (b - a1).normalized;
            var p_c2 = b + d * (a - b2).normalized;

            lowerIdx = currPt;

            return CubicBezInterp(a, b, p_c1, p_c2, u);
        }

        public static void GizmoDraw(Vector3[] pts, float t)
        {
            Gizmos.color = Color.white;

            Vector3 old = pts[0];
            for (int gd = 1; gd <= 200; gd++)
            {
                float gt = gd/200.0f;

                int dummy;
                Vector3 gp = Interp(pts, gt, out dummy);

                Gizmos.color = Color.white;
                Gizmos.DrawLine(gp, old);
                old = gp;

                //ugly code used in order to show gizmos for the curve
                int numSections = pts.Length - 1;
                int currPt = Mathf.Min(Mathf.FloorToInt(gt*numSections), numSections - 1);
                float u = gt*numSections - currPt;

                var a = pts[currPt];
                var b = pts[currPt + 1];

                var d = (a - b).magnitude*0.2f;

                var a1 = currPt == 0 ? a + (a - b) : pts[currPt - 1];
                var b2 = currPt == pts.Length - 2 ? b + (b - a) : pts[currPt + 2];

                var p_c1 = a + d*(b - a1).normalized;
                var p_c2 = b + d*(a - b2).normalized;

                Gizmos.color = Color.blue;
                Gizmos.DrawLine(a, p_c1);
                Gizmos.DrawLine(p_c2, p_c1);
                Gizmos.DrawLine(p_c2, b);
            }
        }

        /// <summary>
        /// Standard cubic Bernstein form: t = 0 returns st and t = 1 returns en.
        /// </summary>
        public static Vector3 CubicBezInterp(Vector3 st, Vector3 en, Vector3 ctrl1, Vector3 ctrl2, float t)
        {
            float omt = 1f - t;

            return omt*omt*omt*st + 3f*omt*omt*t*ctrl1 + 3f*omt*t*t*ctrl2 + t*t*t*en;
        }
    }
}
