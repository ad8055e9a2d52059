/*
 * Reads and writes SetMissionTargetState actions as a "target" name and a "state" attribute,
 * claiming only nodes whose "type" is "SetMissionTargetState".
 */
using System;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Triggers;
using GalsaNia.BW.Game.Core.Resources;
using Action = GalsaNia.BW.Game.Core.Triggers.Action;

namespace GalsaNia.BW.Game.Core.Actions
{
    public class SetMissionTargetStateActionLoader
        : ILoader<Action>
    {
        #region ILoader<Action> Member

        public Action Load(IGraphSerializer serializer)
        {
            if (serializer.GetAttribute("type", "") == "SetMissionTargetState")
            {
                // A missing "target" gives an empty name, which Execute ignores.
                return new SetMissionTargetState()
                {
                    TargetName = serializer.GetAttribute("target", ""),
                    State = (Missions.MissionTarget.MissionState)Enum.Parse(typeof(Missions.MissionTarget.MissionState),serializer.GetAttribute<string>("state",null)),
                };
            }
            return null;
        }

        public bool Save(Action item, IGraphSerializer serializer)
        {
            // A null item or any other action type fails the cast, writes nothing and returns
            // false.
            var thisAction = item as SetMissionTargetState;
            if (thisAction != null)
            {
                serializer.SetAttribute("type", "SetMissionTargetState");
                serializer.SetAttribute("target", thisAction.TargetName);
                // The enum value goes to the serializer as is, and Load reads it back as a string
                // for Enum.Parse.
                serializer.SetAttribute("state", thisAction.State);
                return true;
            }
            return false;
        }

        public Action CreateNew()
        {
            return new SetMissionTargetState();
        }

        public string Name
        {
            get { return "SetMissionTargetState"; }
        }

        #endregion
    }

}
