/*
 * Defines the ChangeTeam trigger action and its loader, plus the Targets helper that other unit
 * actions share. Targets turns an optional unit filter and the event context into a list of units.
 * Execute then moves each unit in that list to Team through the unit manager. The loader stores
 * the team as an attribute and the filter as an optional "filter" child built by FilterFactory.
 */
using System;
using System.Linq;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Triggers;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Filter;
using Action = GalsaNia.BW.Game.Core.Triggers.Action;

namespace GalsaNia.BW.Game.Core.Actions
{

    /// <summary>
    /// Moves the event's unit, or every unit matching the filter, to Team.
    /// </summary>
    public class ChangeTeam : Action
    {
        private UnitManager _units;

        public int Team { get; set; }
        public IUnitFilter UnitFilter { get; set; }

        public override void RegisterWithGame(GameInstance game)
        {
            base.RegisterWithGame(game);
            _units = game.Units;
        }

        public override void Execute(IEventContext e)
        {
            // ToList in Targets makes the list before any team changes, so units are not
            // enumerated from the manager while ChangeTeam is changing them.
            foreach (Unit unit in Targets(_units, UnitFilter, e))
                _units.ChangeTeam(unit, Team, true);
        }

        // Also the targets of the other unit actions (ChangeSquad, UnitAura, ChangeResourceIncome).
        internal static System.Collections.Generic.List<Unit> Targets(UnitManager units, IUnitFilter filter, IEventContext e)
        {
            // Without a filter the event's unit, with one every matching unit.
            return filter == null
                ? new System.Collections.Generic.List<Unit> { e.GetValue<Unit>("unit") }
                : units.GetUnits().Where(filter.Match).ToList();
        }

        public override string ToString()
        {
            return string.Format("Change team of units to {0}", Team);
        }
    }

    public class ChangeTeamActionLoader : ILoader<Action>
    {
        private const string TypeKey = "ChangeTeam";

        public string Name
        {
            get { return "Change the team of units"; }
        }

        public Action CreateNew()
        {
            return new ChangeTeam();
        }

        public Action Load(IGraphSerializer serializer)
        {
            // Nodes of other types belong to other loaders.
            if (serializer.GetAttribute("type", "") != TypeKey)
                return null;
            // A missing "team" attribute gives team 0.
            var action = new ChangeTeam { Team = serializer.GetAttribute<int>("team", 0) };
            IGraphSerializer filterNode = serializer.GetChildNode("filter");
            // Without this child the filter stays null, so only the event's own unit changes team.
            if (filterNode != null)
                action.UnitFilter = FilterFactory.CreateUnitFilter(filterNode);
            return action;
        }

        public bool Save(Action item, IGraphSerializer serializer)
        {
            var action = item as ChangeTeam;
            if (action == null)
                return false;
            serializer.SetAttribute("type", TypeKey);
            serializer.SetAttribute("team", action.Team);
            // Writing the child only for a set filter keeps a saved action without a filter
            // targeting the event's unit after it is loaded again.
            if (action.UnitFilter != null)
                FilterFactory.SaveIUnitFilter(serializer.CreateChildNode("filter"), action.UnitFilter);
            return true;
        }
    }
}
