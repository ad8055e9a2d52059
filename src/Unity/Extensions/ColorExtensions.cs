/*
 * Converts colours between Unity and Pixelpracht one channel at a time: red, green, blue, alpha.
 * The Unity side holds floats, so the way back casts each Pixelpracht channel to float.
 */
namespace GalsaNia.BW.Game.Unity.Extensions
{
    public static class ColorExtensions
    {
        public static Pixelpracht.Drawing.Color toPixelprachtColor(this UnityEngine.Color color)
        {
            return new Pixelpracht.Drawing.Color(color.r, color.g, color.b, color.a);
        }

        public static UnityEngine.Color ToUnityColor(this Pixelpracht.Drawing.Color color)
        {
            return new UnityEngine.Color((float)color.Red, (float)color.Green, (float)color.Blue, (float)color.Alpha);
        }
    }
}
