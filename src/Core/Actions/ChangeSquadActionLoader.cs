/*
 * Defines the ChangeSquad trigger action, which hands units to the AI manager under SquadName, and
 * the loader that serializes it. Targets come from ChangeTeam.Targets: without a filter that is
 * the event's unit, with a filter every unit that matches. RegisterWithGame has to run first,
 * because it stores both the unit manager and the AI manager that Execute uses.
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
    /// Puts the event's unit, or every unit matching the filter, into the AI squad SquadName.
    /// </summary>
    public class ChangeSquad : Action
    {
        private UnitManager _units;
        private AI.AiManager _ai;

        public string SquadName { get; set; }
        public IUnitFilter UnitFilter { get; set; }

        public override void RegisterWithGame(GameInstance game)
        {
            base.RegisterWithGame(game);
            _units = game.Units;
            _ai = game.Ai;
        }

        public override void Execute(IEventContext e)
        {
            // ChangeSquad is called once per target, so a filter that matches no units changes
            // nothing.
            foreach (Unit unit in ChangeTeam.Targets(_units, UnitFilter, e))
                _ai.ChangeSquad(unit, SquadName);
        }

        public override string ToString()
        {
            return string.Format("Move units to squad {0}", SquadName);
        }
    }

    public class ChangeSquadActionLoader : ILoader<Action>
    {
        private const string TypeKey = "ChangeSquad";

        public string Name
        {
            get { return "Change the squad of units"; }
        }

        public Action CreateNew()
        {
            return new ChangeSquad();
        }

        public Action Load(IGraphSerializer serializer)
        {
            // Nodes of other types belong to other loaders.
            if (serializer.GetAttribute("type", "") != TypeKey)
                return null;
            // A missing "squad" attribute gives an empty squad name, which is still passed on to
            // the AI manager unchanged.
            var action = new ChangeSquad { SquadName = serializer.GetAttribute("squad", "") };
            // The "filter" child is optional. When it is absent, UnitFilter stays null and the
            // action targets the event's unit.
            IGraphSerializer filterNode = serializer.GetChildNode("filter");
            if (filterNode != null)
                action.UnitFilter = FilterFactory.CreateUnitFilter(filterNode);
            return action;
        }

        public bool Save(Action item, IGraphSerializer serializer)
        {
            var action = item as ChangeSquad;
            if (action == null)
                return false;
            serializer.SetAttribute("type", TypeKey);
            serializer.SetAttribute("squad", action.SquadName);
            // The filter child is saved only when a filter is set, which matches the null check in
            // Load.
            if (action.UnitFilter != null)
                FilterFactory.SaveIUnitFilter(serializer.CreateChildNode("filter"), action.UnitFilter);
            return true;
        }
    }
}
