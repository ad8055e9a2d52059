/*
 * Reads every "counter" child of a mission node into a CounterMissionTarget and writes one such
 * node back per target. MissionLoader runs it alongside the other target loaders. The shared
 * fields go through InitializeBase and SaveBase before the counter's own two attributes.
 */
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Missions.Serialization
{
    /// <summary>
    /// "counter" targets: the variable that counts and the number to reach.
    /// </summary>
    class CounterMissionTargetLoader : MissionTargetLoader
    {
        private const string NodeName = "counter";

        public override IEnumerable<MissionTarget> LoadTargets(IGraphSerializer serializer)
        {
            var result = new LinkedList<MissionTarget>();
            foreach (IGraphSerializer node in serializer.GetChildNodes(NodeName))
            {
                var target = new CounterMissionTarget();
                InitializeBase(target, node);
                target.VariableName = node.GetAttribute("variable", "");
                // A missing or absent "target" attribute gives 0, and a missing "variable" gives
                // an empty name.
                target.TargetNumber = node.GetAttribute<int>("target", 0);
                result.AddLast(target);
            }
            return result;
        }

        public override bool SaveTarget(MissionTarget target, IGraphSerializer serializer)
        {
            var counter = target as CounterMissionTarget;
            // Returning false tells MissionLoader's Any to offer the target to the next loader.
            if (counter == null)
                return false;

            IGraphSerializer node = serializer.CreateChildNode(NodeName);
            SaveBase(target, node);
            node.SetAttribute("variable", counter.VariableName);
            node.SetAttribute("target", counter.TargetNumber);
            return true;
        }
    }
}
