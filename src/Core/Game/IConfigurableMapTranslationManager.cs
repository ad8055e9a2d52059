using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Game
{
    /// <summary>
    /// Supplies translation texts that must go with a start-game request.
    /// </summary>
    public interface IConfigurableMapTranslationManager
    {
        /// <summary>
        /// The translation dictionary is scriptable and mod-defined, thus, we need to transport the (modded) translations to the online server upon sending a stargame request.
        /// </summary>
        Dictionary<string, Dictionary<string, string>> TextsByLanguageByKey { get; }
    }
}
