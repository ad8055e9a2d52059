using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Units {
    /// <summary>
    /// A collection of UnitTemplates.
    /// </summary>
    public class UnitTemplates : Definitions<string, UnitTemplate> {

	    /// <summary>
		/// Adds a unit template to definitions.
		/// </summary>
		/// <param name="unitTemplate">Unit template.</param>
		public void AddTemplate(UnitTemplate unitTemplate) {
			// Registers the template under its Name, which serves as the lookup key.
			AddDefinition(unitTemplate.Name, unitTemplate);
		}
    }
}
