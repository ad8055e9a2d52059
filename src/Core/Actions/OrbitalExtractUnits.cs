/*
 * Trigger action that collects a set of units and files an orbital extraction request for them,
 * using the map the game registered.
 */
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Triggers;
using System.Linq;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Missions.Abilities;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Units.Filter;
using Action = GalsaNia.BW.Game.Core.Triggers.Action;

namespace GalsaNia.BW.Game.Core.Actions
{
	public class OrbitalExtractUnits : Action
	{
		private UnitManager _units;
		private Map _map;

		private IUnitFilter _unitFilter;

		/// <summary>
		/// Must run before Execute, which reads the unit manager and map cached here.
		/// </summary>
		public override void RegisterWithGame(GameInstance game)
		{
			base.RegisterWithGame(game);
			_units = game.Units;
			_map = game.Map;
		}

		public override void Execute(IEventContext e)
		{
			// With no filter, only the event's "unit" value is extracted. With a filter, every
			// managed unit that matches is extracted, and a request is still sent when nothing
			// matches.
			List<Unit> units = _unitFilter == null
				? new List<Unit>() { e.GetValue<Unit>("unit") }
				: _units.GetUnits().Where(each => _unitFilter.Match(each)).ToList();

			OrbitalExtraction request = new OrbitalExtraction(_map, units);
			OrbitalSupport.RequestOrbitalExtraction(request);
		}

		public IUnitFilter UnitFilter
		{
			get { return _unitFilter; }
			set { _unitFilter = value; }
		}

		public override string ToString()
		{
			return "Extract a group of Units from the Orbit!";
		}
	}
}
