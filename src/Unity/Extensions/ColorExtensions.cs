using System;

namespace GalsaNia.BW.Game.Unity.Extensions
{
    public static class ColorExtensions
    {
        public static Pixelpracht.Drawing.Color toPixelprachtColor(this UnityEngine.Color color) { throw new NotImplementedException(); }
        public static UnityEngine.Color ToUnityColor(this Pixelpracht.Drawing.Color color) { throw new NotImplementedException(); }
    }
}
