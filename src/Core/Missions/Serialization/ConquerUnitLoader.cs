/*
 * Reads and writes conquerUnit mission targets. LoadTargets builds one ConquerUnit for each
 * matching child node, filling the shared fields through InitializeBase and then the unit count
 * and an optional filter. SaveTarget writes the same shape back and returns false for targets of
 * any other type.
 */
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units.Filter;

namespace GalsaNia.BW.Game.Core.Missions.Serialization
{
    /// <summary>
    /// "conquerUnit" targets: units (0 = all matching units) and an optional unit filter.
    /// </summary>
    class ConquerUnitLoader : MissionTargetLoader
    {
        private const string NodeName = "conquerUnit";

        public override IEnumerable<MissionTarget> LoadTargets(IGraphSerializer serializer)
        {
            var result = new LinkedList<MissionTarget>();
            foreach (IGraphSerializer node in serializer.GetChildNodes(NodeName))
            {
                var target = new ConquerUnit();
                InitializeBase(target, node);
                // A missing units attribute reads as 0.
                target.UnitsToConquerZeroMeansAll = node.GetAttribute<int>("units", 0);
                IGraphSerializer filterNode = node.GetChildNode("filter");
                // Without a filter node the target keeps its default UnitFilter.
                if (filterNode != null)
                    target.UnitFilter = FilterFactory.CreateUnitFilter(filterNode);
                result.AddLast(target);
            }
            return result;
        }

        public override bool SaveTarget(MissionTarget target, IGraphSerializer serializer)
        {
            var conquerUnit = target as ConquerUnit;
            // Returning false signals that the target is not a ConquerUnit and that nothing was
            // written.
            if (conquerUnit == null)
                return false;

            IGraphSerializer node = serializer.CreateChildNode(NodeName);
            SaveBase(target, node);
            node.SetAttribute("units", conquerUnit.UnitsToConquerZeroMeansAll);
            // A filter node is created even when UnitFilter is null; how a null filter gets
            // written is up to SaveIUnitFilter.
            FilterFactory.SaveIUnitFilter(node.CreateChildNode("filter"), conquerUnit.UnitFilter);
            return true;
        }
    }
}
