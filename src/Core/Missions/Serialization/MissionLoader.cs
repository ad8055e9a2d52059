/*
 * Fills a Mission from its serialized node and writes it back. On load each target loader collects
 * the nodes of its own kind, and the results are joined into the mission's target list. On save
 * each target is offered to the loaders until one accepts it. Badges are reset first and become
 * active only when a "badges" node exists, and only active badges are saved.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Missions.Serialization
{
    /// <summary>
    /// Reads and writes the mission node of the state: its targets, one loader per target kind,
    /// and its badges.
    /// </summary>
    public class MissionLoader
    {
        private const string BadgesNodeName = "badges";

        private readonly Mission _mission;
        private readonly List<MissionTargetLoader> _targetLoaders;

        public MissionLoader(Mission mission)
        {
            _mission = mission;
            // The list order fixes the target order after a load, since SelectMany concatenates
            // per loader. For example, a counter node placed before a holdUnit node still loads
            // after it.
            _targetLoaders = new List<MissionTargetLoader>
            {
                new SimpleMissionTargetLoader(),
                new MightThresholdLoader(),
                new ConquerUnitLoader(),
                new HoldUnitLoader(),
                new MightAfterRoundsLoader(),
                new CounterMissionTargetLoader()
            };
        }

        /// <summary>
        /// A missing node leaves the mission without targets or badges.
        /// </summary>
        public void InitializeMission(IGraphSerializer missionNode)
        {
            // Resetting before the null check clears earlier badges even when no node is given.
            _mission.Badges.Reset();
            if (missionNode == null)
            {
                _mission.SetTargets(new MissionTarget[0]);
                return;
            }

            // ToList runs every loader now, so the mission holds a finished list rather than a
            // lazy query over the node.
            _mission.SetTargets(_targetLoaders.SelectMany(loader => loader.LoadTargets(missionNode)).ToList());

            IGraphSerializer badgesNode = missionNode.GetChildNode(BadgesNodeName);
            if (badgesNode != null)
            {
                _mission.Badges.Load(badgesNode);
                // Active is what SaveMission checks, so a mission loaded without badges saves
                // without a "badges" node.
                _mission.Badges.Active = true;
            }
        }

        public void SaveMission(IGraphSerializer missionNode)
        {
            foreach (MissionTarget target in _mission.MissionTargets)
                _targetLoaders.Any(loader => loader.SaveTarget(target, missionNode));

            if (_mission.Badges.Active)
                _mission.Badges.Save(missionNode.CreateChildNode(BadgesNodeName));
        }
    }
}
