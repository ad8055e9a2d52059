/*
 * Converts EndMission trigger actions to and from serializer attributes, and supplies a fresh
 * instance and a display name for them. Load and Save each handle only this one action type.
 */
using GalsaNia.BW.Game.Core.Triggers;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Core.Actions
{
    public class EndMissionActionLoader : Core.Resources.Serialization.ILoader<Triggers.Action>
    {

        public Triggers.Action Load(Resources.IGraphSerializer serializer)
        {
            // A missing type attribute reads as empty and so yields null. When absent, team
            // defaults to 0 and success to true.
            if (serializer.GetAttribute("type", "") == "EndMission")
            {
                return new EndMission()
                {
                    Team = serializer.GetAttribute<int>("team", 0),
                    Success = serializer.GetAttribute<bool>("success", true)
                };
            }
            else
                return null;
        }

        public bool Save(Triggers.Action item, Resources.IGraphSerializer serializer)
        {
            var action = item as EndMission;
            if (action != null)
            {
                serializer.SetAttribute("type", "EndMission");
                serializer.SetAttribute("team", action.Team);
                serializer.SetAttribute("success", action.Success);
                return true;
            }
            // Any other action type is left unwritten and reported as not handled.
            return false;
        }

        public Triggers.Action CreateNew()
        {
            return new EndMission();
        }

        public string Name
        {
            get { return "End the mission"; }
        }

    }
}
