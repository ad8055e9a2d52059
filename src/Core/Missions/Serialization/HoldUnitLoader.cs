/*
 * Turns each "holdUnit" child of a mission node into a HoldUnit and writes HoldUnit targets back.
 * The unit filter is a nested "filter" node that FilterFactory builds on load and fills on save.
 * The common target fields go through the base class helpers.
 */
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units.Filter;

namespace GalsaNia.BW.Game.Core.Missions.Serialization
{
    /// <summary>
    /// "holdUnit" targets: how many units to hold and an optional unit filter.
    /// </summary>
    class HoldUnitLoader : MissionTargetLoader
    {
        private const string NodeName = "holdUnit";

        public override IEnumerable<MissionTarget> LoadTargets(IGraphSerializer serializer)
        {
            var result = new LinkedList<MissionTarget>();
            foreach (IGraphSerializer node in serializer.GetChildNodes(NodeName))
            {
                var target = new HoldUnit();
                InitializeBase(target, node);
                target.UnitsToHold = node.GetAttribute<int>("units", 0);
                IGraphSerializer filterNode = node.GetChildNode("filter");
                // Without a "filter" child the target keeps whatever UnitFilter it was constructed
                // with.
                if (filterNode != null)
                    target.UnitFilter = FilterFactory.CreateUnitFilter(filterNode);
                result.AddLast(target);
            }
            return result;
        }

        public override bool SaveTarget(MissionTarget target, IGraphSerializer serializer)
        {
            var holdUnit = target as HoldUnit;
            if (holdUnit == null)
                return false;

            IGraphSerializer node = serializer.CreateChildNode(NodeName);
            SaveBase(target, node);
            node.SetAttribute("units", holdUnit.UnitsToHold);
            // A "filter" child is created on every save, so a reload always finds one and passes
            // it to CreateUnitFilter.
            FilterFactory.SaveIUnitFilter(node.CreateChildNode("filter"), holdUnit.UnitFilter);
            return true;
        }
    }
}
