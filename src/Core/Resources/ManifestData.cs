/*
 * Bundles the definition and template collections for grounds, streets, units, map objects, combat
 * resolution and unit upgrades; each public field starts as a new empty instance, so none is null
 * unless reassigned.
 */
using GalsaNia.BW.Game.Core.Grounds;
using GalsaNia.BW.Game.Core.MapObjects;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Upgrades;

namespace GalsaNia.BW.Game.Core.Resources
{
    public class ManifestData
    {
        public GroundDefinitions GroundDefs = new GroundDefinitions();
        public StreetDefinitions StreetDefs = new StreetDefinitions();
        public UnitTemplates UnitTemplates = new UnitTemplates();
        public MapObjectTemplates MapObjectTemplates= new MapObjectTemplates();
        public CombatResolutionTable CombatTable = new CombatResolutionTable();
        public UnitUpgradeTemplates UnitUpgradeTemplates = new UnitUpgradeTemplates();
    }
}
