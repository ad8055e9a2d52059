/*
 * Defines ChangeResourceIncome and its loader. Execute picks its units through ChangeTeam.Targets,
 * which takes the event's unit when there is no filter and every matching unit when there is one.
 * For each of these units it shifts the Change of the named resource by Amount. The loader stores
 * the resource type and amount as attributes, and stores the filter as an optional "filter" child
 * node that goes through FilterFactory.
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
    /// Changes how much of a resource the event's unit, or every unit matching the filter, gains
    /// each turn.
    /// </summary>
    public class ChangeResourceIncome : Action
    {
        private UnitManager _units;

        public string ResourceType { get; set; }
        public int Amount { get; set; }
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
                // A unit with no resources, or without this resource type, is skipped instead of
                // failing.
                Units.Resources.Resource resource = unit.Resources == null ? null : unit.Resources.GetResource(ResourceType);
                // Only Change moves, not the resource's current amount: a Change of 2 with Amount
                // -3 becomes -1.
                if (resource != null)
                    resource.Change += Amount;
            }
        }

        public override string ToString()
        {
            return string.Format("Change income of {0} by {1}", ResourceType, Amount);
        }
    }

    public class ChangeResourceIncomeActionLoader : ILoader<Action>
    {
        private const string TypeKey = "ChangeResourceIncome";

        public string Name
        {
            get { return "Change the resource income"; }
        }

        public Action CreateNew()
        {
            return new ChangeResourceIncome();
        }

        public Action Load(IGraphSerializer serializer)
        {
            // Nodes of other types belong to other loaders.
            if (serializer.GetAttribute("type", "") != TypeKey)
                return null;
            // A missing amount becomes 0, which makes Execute leave every income as it is.
            var action = new ChangeResourceIncome
            {
                ResourceType = serializer.GetAttribute("resourcetype", ""),
                Amount = serializer.GetAttribute<int>("amount", 0)
            };
            // When there is no filter child, UnitFilter stays null, and the action then works on
            // the event's unit.
            IGraphSerializer filterNode = serializer.GetChildNode("filter");
            if (filterNode != null)
                action.UnitFilter = FilterFactory.CreateUnitFilter(filterNode);
            return action;
        }

        public bool Save(Action item, IGraphSerializer serializer)
        {
            var action = item as ChangeResourceIncome;
            if (action == null)
                return false;
            serializer.SetAttribute("type", TypeKey);
            serializer.SetAttribute("resourcetype", action.ResourceType);
            serializer.SetAttribute("amount", action.Amount);
            // The child node is written only for a set filter, so loading restores a null filter
            // as null.
            if (action.UnitFilter != null)
                FilterFactory.SaveIUnitFilter(serializer.CreateChildNode("filter"), action.UnitFilter);
            return true;
        }
    }
}
