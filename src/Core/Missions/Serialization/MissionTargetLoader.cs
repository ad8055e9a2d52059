/*
 * Holds the attributes every mission target shares: name, team, primary flag, text token and
 * state. Subclasses call InitializeBase when reading a node and SaveBase when writing one, then
 * handle their own attributes. Both helpers use the same attribute names, so a saved target loads
 * back with the same shared values.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Missions.Serialization
{
    /// <summary>
    /// Base of the target loaders: reads and writes what every target has.
    /// </summary>
    public abstract class MissionTargetLoader : IMissionTargetLoader
    {
        public abstract IEnumerable<MissionTarget> LoadTargets(Resources.IGraphSerializer serializer);

        public abstract bool SaveTarget(MissionTarget target, Resources.IGraphSerializer serializer);

        protected void InitializeBase(MissionTarget target, IGraphSerializer serializer)
        {
            // Missing attributes fall back to an empty name, team 0, not primary and an empty text
            // token.
            target.Name = serializer.GetAttribute("name", "");
            target.Team = serializer.GetAttribute<int>("team", 0);
            target.IsPrimary = serializer.GetAttribute<bool>("primary", false);
            target.TextToken = serializer.GetAttribute("textToken", "");
            // A missing "state" defaults to Started. Enum.Parse is case sensitive and throws on a
            // name that is not a MissionState member.
            target.State = (MissionTarget.MissionState)Enum.Parse(typeof(MissionTarget.MissionState),
                serializer.GetAttribute("state", MissionTarget.MissionState.Started.ToString()));
        }

        protected void SaveBase(MissionTarget target, IGraphSerializer missionTargetNode)
        {
            missionTargetNode.SetAttribute("name", target.Name);
            missionTargetNode.SetAttribute("team", target.Team);
            missionTargetNode.SetAttribute("primary", target.IsPrimary);
            missionTargetNode.SetAttribute("textToken", target.TextToken);
            // The enum name is stored rather than its number, which is what Enum.Parse in
            // InitializeBase expects.
            missionTargetNode.SetAttribute("state", target.State.ToString());
        }
    }
}
