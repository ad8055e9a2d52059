/*
 * Loads and saves "mightAfterRounds" targets. Each node carries the shared target attributes plus
 * a "rounds" number that becomes RoundLimit.
 */
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Missions.Serialization
{
    /// <summary>
    /// "mightAfterRounds" targets: the round after which the might is compared.
    /// </summary>
    class MightAfterRoundsLoader : MissionTargetLoader
    {
        private const string NodeName = "mightAfterRounds";

        public override IEnumerable<MissionTarget> LoadTargets(IGraphSerializer serializer)
        {
            var result = new LinkedList<MissionTarget>();
            foreach (IGraphSerializer node in serializer.GetChildNodes(NodeName))
            {
                var target = new MightAfterRounds();
                InitializeBase(target, node);
                // A node without "rounds" gets a RoundLimit of 0.
                target.RoundLimit = node.GetAttribute<int>("rounds", 0);
                result.AddLast(target);
            }
            return result;
        }

        public override bool SaveTarget(MissionTarget target, IGraphSerializer serializer)
        {
            var mightAfterRounds = target as MightAfterRounds;
            // Any other target type is left for the next loader in MissionLoader's list.
            if (mightAfterRounds == null)
                return false;

            IGraphSerializer node = serializer.CreateChildNode(NodeName);
            SaveBase(target, node);
            node.SetAttribute("rounds", mightAfterRounds.RoundLimit);
            return true;
        }
    }
}
