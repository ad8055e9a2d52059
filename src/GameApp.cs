using GalsaNia.BW.Game.Core.I18n;

namespace GalsaNia.BW.Game
{
    public static class GameApp
    {
        public static GalsaNia.BW.Game.Core.I18n.Translator I18n { get; set; }
    }
}
