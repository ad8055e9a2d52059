using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Units.Upgrades
{
    /// <summary>
    /// The unit upgrade templates, keyed by name.
    /// </summary>
    public class UnitUpgradeTemplates : Definitions<string, UnitUpgradeTemplate>
    {
        public void AddTemplate(UnitUpgradeTemplate template)
        {
            AddDefinition(template.Name, template);
        }
    }
}
