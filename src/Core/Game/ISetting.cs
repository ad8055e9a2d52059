using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Game
{
    /// <summary>
    /// Name and Category identify the setting; Values lists the choices for Selection.
    /// </summary>
    public interface ISetting
    {
        string Name { get; }

        string Category { get; }

        /// <summary>
        /// The possible values for this setting.
        /// </summary>
        IEnumerable<string> Values { get; }

        /// <summary>
        /// The value which is selected right now
        /// </summary>
        string Selection { get; set; }
    }
}
