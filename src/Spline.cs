using UnityEngine;

namespace GalsaNia.BW.Game
{
    public static class Spline
    {
        /// <summary>
        /// The point at t (0..1) on the Bezier curve of the control points; t is eased first
        /// (easeIn speeds up from the start, easeOut slows down to the end, both do both).
        /// </summary>
        public static Vector3 Interp(Vector3[] points, float t, EasingType ease, bool easeIn, bool easeOut)
        {
            t = Ease(Mathf.Clamp01(t), ease, easeIn, easeOut);

            // De Casteljau: blend neighbouring points until one is left.
            Vector3[] work = (Vector3[])points.Clone();
            for (int n = work.Length - 1; n > 0; n--)
            {
                for (int i = 0; i < n; i++)
                    work[i] = Vector3.Lerp(work[i], work[i + 1], t);
            }
            return work[0];
        }

        private static float Ease(float t, EasingType ease, bool easeIn, bool easeOut)
        {
            if (easeIn && easeOut)
                return t < 0.5f ? 0.5f * EaseIn(2 * t, ease) : 1 - 0.5f * EaseIn(2 - 2 * t, ease);
            if (easeIn)
                return EaseIn(t, ease);
            if (easeOut)
                return 1 - EaseIn(1 - t, ease);
            return t;
        }

        private static float EaseIn(float t, EasingType ease)
        {
            switch (ease)
            {
                case EasingType.Step:
                    return t < 0.5f ? 0 : 1;
                case EasingType.Sine:
                    return 1 - Mathf.Sin((1 - t) * Mathf.PI / 2);
                case EasingType.Quadratic:
                    return t * t;
                case EasingType.Cubic:
                    return t * t * t;
                case EasingType.Quartic:
                    return t * t * t * t;
                case EasingType.Quintic:
                    return t * t * t * t * t;
                default:
                    return t;
            }
        }
    }
}
