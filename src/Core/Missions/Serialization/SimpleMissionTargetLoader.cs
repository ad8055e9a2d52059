/*
 * Loads and saves plain mission targets as child nodes named "target". Loading creates a
 * SimpleMissionTarget for each such node, in node order, and fills the common fields through
 * InitializeBase. Saving accepts only SimpleMissionTarget instances: it creates a child node and
 * writes the common fields with SaveBase. For any other type it returns false and writes nothing.
 */
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Resources.Serialization;

namespace GalsaNia.BW.Game.Core.Missions.Serialization
{
    class SimpleMissionTargetLoader : MissionTargetLoader
    {
        private const string NodeName = "target";

        public override IEnumerable<MissionTarget> LoadTargets(Resources.IGraphSerializer serializer)
        {
            var targetNodes = new LinkedList<MissionTarget>();

            foreach (var targetNode in serializer.GetChildNodes(NodeName))
            {
                targetNodes.AddLast(this.LoadTarget(targetNode));
            }
            return targetNodes;
        }

        private MissionTarget LoadTarget(Resources.IGraphSerializer targetNode)
        {
            var target = new SimpleMissionTarget();
            this.InitializeBase(target, targetNode);
            return target;
        }

        public override bool SaveTarget(MissionTarget target, Resources.IGraphSerializer serializer)
        {
            var simpleMissionTarget = target as SimpleMissionTarget;
            if (simpleMissionTarget == null)
                return false;

            // The node is created first, so SaveBase writes into it.
            var missionTargetNode = serializer.CreateChildNode(NodeName);
            this.SaveBase(target, missionTargetNode);

            return true;
        }
    }
}
