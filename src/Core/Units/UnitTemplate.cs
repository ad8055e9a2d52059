/*
 * Holds the fixed description of a unit kind as settable properties with no logic of its own:
 * identity strings, the hexes it blocks, named numeric properties, and build, resource, movement,
 * action, tool, upgrade and module settings.
 */
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units.Resources;
using GalsaNia.BW.Game.Core.Units.Upgrades;
using GalsaNia.BW.Game.Core.Units.Weapons;

namespace GalsaNia.BW.Game.Core.Units
{
	public class UnitTemplate
	{
		public string Name { get; set; }

		public string DisplayName { get; set; }

		public string VisualTemplate { get; set; }

		public string ArmorClass { get; set; }

		public string Category { get; set; }

		/// <summary>
		/// A set, so a hex listed twice is kept only once.
		/// </summary>
		public HashSet<Hex> BlockedHexes { get; set; }

		public Dictionary<string, float> Properties { get; set; }

		public UnitBuildInfo BuildInfo { get; set; }

		public List<string> Tags { get; set; }

		public ResourceCollection Resources { get; set; }

		public IMoveCostProvider MoveCostProvider { get; set; }

		public ActionTemplate[] Actions { get; set; }

		public ToolCollection Tools { get; set; }

		public UpgradeSchemeTemplate UpgradeScheme { get; set; }

		public IGraphSerializer ModuleConfig { get; set; }

		public string WreckType { get; set; }

		public bool ShowInUnitInfo { get; set; }

		/// <summary>
		/// Internal setter: only code in this assembly can assign placement and faction, while
		/// other code reads them.
		/// </summary>
		public bool BuilderPlaceable { get; internal set; }

		public string Faction { get; internal set; }
	}
}
