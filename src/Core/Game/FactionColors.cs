namespace GalsaNia.BW.Game.Core.Game
{
    /// <summary>
    /// Normalized faction colors.
    /// </summary>
    public static class FactionColors
    {
        /// Color: rgb(177, 8, 8)
        public static readonly Pixelpracht.Drawing.Color COLOR_RED = new Pixelpracht.Drawing.Color(177.0 / 255, 8.0 / 255, 8.0 / 255, 1.0);

        /// Color: rgb(0, 255, 48)
        public static readonly Pixelpracht.Drawing.Color COLOR_GREEN = new Pixelpracht.Drawing.Color(0.0 / 255, 255.0 / 255, 48.0 / 255, 1.0);

        /// Color: rgb(255, 110, 16)
        public static readonly Pixelpracht.Drawing.Color COLOR_ORANGE = new Pixelpracht.Drawing.Color(255.0 / 255, 110.0 / 255, 16.0 / 255, 1.0);

        /// Color: rgb(121, 21, 215)
        public static readonly Pixelpracht.Drawing.Color COLOR_PURPLE = new Pixelpracht.Drawing.Color(121.0 / 255, 21.0 / 255, 215.0 / 255, 1.0);

        /// Color: rgb(52, 205, 226)
        public static readonly Pixelpracht.Drawing.Color COLOR_CYAN = new Pixelpracht.Drawing.Color(52.0 / 255, 205.0 / 255, 226.0 / 255, 1.0);

        /// Color: rgb(240, 110, 170)
        public static readonly Pixelpracht.Drawing.Color COLOR_PINK = new Pixelpracht.Drawing.Color(240.0 / 255, 110.0 / 255, 170.0 / 255, 1.0);

        /// Color: rgb(0, 0, 0)
        public static readonly Pixelpracht.Drawing.Color COLOR_BLACK = new Pixelpracht.Drawing.Color(0, 0, 0, 1.0);

        /// Color: rgb(204, 197, 8)
        public static readonly Pixelpracht.Drawing.Color COLOR_YELLOW = new Pixelpracht.Drawing.Color(204.0 / 255, 197.0 / 255, 8.0 / 255, 1.0);

        /// Color: rgb(20, 86, 237)
        public static readonly Pixelpracht.Drawing.Color COLOR_BLUE = new Pixelpracht.Drawing.Color(20.0 / 255, 86.0 / 255, 237.0 / 255, 1.0);
    }
}
