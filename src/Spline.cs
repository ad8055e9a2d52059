using System;

namespace GalsaNia.BW.Game
{
    public static class Spline
    {
        public static UnityEngine.Vector3 Interp(UnityEngine.Vector3[] pathPositions, float time, EasingType quadratic, bool v1, bool v2) { throw new NotImplementedException(); }
    }
}
