namespace GalsaNia.BW.Game
{
    /// <summary>
    /// Static access to parts of the running application.
    /// </summary>
    public static class GameApp
    {
        public static GalsaNia.BW.Game.Core.I18n.Translator I18n
        {
            get { return Core.GameApplication.Instance != null ? Core.GameApplication.Instance.I18n : null; }
        }
    }
}
