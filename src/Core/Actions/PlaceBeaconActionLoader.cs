/*
 * Reads and writes PlaceBeacon trigger actions as flat attributes on a serializer node, claiming a
 * node only when its "type" attribute is "PlaceBeacon". Save writes the same keys Load reads, so a
 * saved beacon loads back with the same values.
 */
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Triggers;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Actions
{
    public class PlaceBeaconActionLoader
        : ILoader<Action>
    {
        #region ILoader<Action> Member

        public Action Load(IGraphSerializer serializer)
        {
            // Missing attributes fall back to defaults: a node carrying only the type gives a
            // beacon at hex (0,0) with vision 0, team 0, a null ID and Remove false.
            if (serializer.GetAttribute("type", "") == "PlaceBeacon")
            {
                return new PlaceBeacon()
                {
                    Position = new Hex(serializer.GetAttribute("x", 0), serializer.GetAttribute("y", 0)),
                    VisionPoints = serializer.GetAttribute("vision", 0),
                    Team = serializer.GetAttribute("team", 0),
                    ID = serializer.GetAttribute<string>("id", null),
                    Remove = serializer.GetAttribute<bool>("remove", false),
                };
            }
            // Any other type value, including a missing one read as "", leaves the node unclaimed.
            return null;
        }

        public bool Save(Action item, IGraphSerializer serializer)
        {
            // The "as" cast gives null both for a null item and for any other Action subtype, so
            // those write nothing and return false.
            var thisAction = item as PlaceBeacon;
            if (thisAction != null)
            {
                serializer.SetAttribute("type", "PlaceBeacon");
                serializer.SetAttribute("x", thisAction.Position.X);
                serializer.SetAttribute("y", thisAction.Position.Y);
                serializer.SetAttribute("vision", thisAction.VisionPoints);
                serializer.SetAttribute("team", thisAction.Team);
                serializer.SetAttribute("id", thisAction.ID);
                serializer.SetAttribute("remove", thisAction.Remove);
                return true;
            }
            return false;
        }

        public Action CreateNew()
        {
            return new PlaceBeacon();
        }

        public string Name
        {
            get { return "PlaceBeacon"; }
        }

        #endregion
    }

}
