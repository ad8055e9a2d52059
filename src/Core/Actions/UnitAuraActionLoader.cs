/*
 * UnitAura applies or removes a named aura on a set of units, which ChangeTeam.Targets chooses
 * from the unit manager, the optional filter and the event. Its loader stores the aura name and
 * the persistent and remove flags as attributes, and the filter as a "filter" child.
 * RegisterWithGame supplies the unit manager that Execute needs.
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
    /// Gives the event's unit, or every unit matching the filter, the aura AuraName, or with
    /// Remove takes it away.
    /// </summary>
    public class UnitAura : Action
    {
        private UnitManager _units;

        public string AuraName { get; set; }
        /// <summary>
        /// Passed on only when applying an aura; removal ignores it.
        /// </summary>
        public bool Persistent { get; set; }
        public bool Remove { get; set; }
        public IUnitFilter UnitFilter { get; set; }

        public override void RegisterWithGame(GameInstance game)
        {
            base.RegisterWithGame(game);
            _units = game.Units;
        }

        public override void Execute(IEventContext e)
        {
            foreach (Unit unit in ChangeTeam.Targets(_units, UnitFilter, e))
            {
                // Remove is checked for each unit but cannot change during the loop, so a single
                // run either only adds or only removes.
                if (Remove)
                    _units.RemoveAuraFromUnit(AuraName, unit);
                else
                    _units.ApplyAuraOnUnit(AuraName, unit, Persistent);
            }
        }

        public override string ToString()
        {
            return string.Format("{0} aura {1}", Remove ? "Remove" : "Apply", AuraName);
        }
    }

    public class UnitAuraActionLoader : ILoader<Action>
    {
        private const string TypeKey = "UnitAura";

        public string Name
        {
            get { return "Give a unit an aura"; }
        }

        public Action CreateNew()
        {
            return new UnitAura();
        }

        public Action Load(IGraphSerializer serializer)
        {
            // Nodes of other types belong to other loaders.
            if (serializer.GetAttribute("type", "") != TypeKey)
                return null;
            // Flags absent from the node read as false, so a node with just an aura name applies a
            // non-persistent aura.
            var action = new UnitAura
            {
                AuraName = serializer.GetAttribute("aura", ""),
                Persistent = serializer.GetAttribute<bool>("persistent", false),
                Remove = serializer.GetAttribute<bool>("remove", false)
            };
            // With no filter child, UnitFilter stays unassigned. This mirrors Save, which writes
            // the child only for a non-null filter.
            IGraphSerializer filterNode = serializer.GetChildNode("filter");
            if (filterNode != null)
                action.UnitFilter = FilterFactory.CreateUnitFilter(filterNode);
            return action;
        }

        public bool Save(Action item, IGraphSerializer serializer)
        {
            var action = item as UnitAura;
            if (action == null)
                return false;
            serializer.SetAttribute("type", TypeKey);
            serializer.SetAttribute("aura", action.AuraName);
            serializer.SetAttribute("persistent", action.Persistent);
            serializer.SetAttribute("remove", action.Remove);
            if (action.UnitFilter != null)
                FilterFactory.SaveIUnitFilter(serializer.CreateChildNode("filter"), action.UnitFilter);
            return true;
        }
    }
}
