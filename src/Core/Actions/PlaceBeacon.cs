/*
 * Places or removes a vision beacon on one team's visibility layer when a trigger fires, then
 * broadcasts the map change. RegisterWithGame stores the game's map, and Execute depends on it, so
 * registration has to come first.
 */
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Layers;

namespace GalsaNia.BW.Game.Core.Actions
{
    /// <summary>
    /// Gives the team lasting vision around Position, or with Remove takes the beacon ID away.
    /// </summary>
    public class PlaceBeacon : GalsaNia.BW.Game.Core.Triggers.Action
    {
        private Map _map;

        public Hex Position { get; set; }
        public int VisionPoints { get; set; }
        public int Team { get; set; }
        public string ID { get; set; }
        public bool Remove { get; set; }

        public override void RegisterWithGame(GameInstance game)
        {
            base.RegisterWithGame(game);
            _map = game.Map;
        }

        public override void Execute(Triggers.IEventContext e)
        {
            VisibilityLayer layer = _map.Visibility.GetLayer(Team);
            // Removal finds the beacon by ID on the Team layer alone; Position and VisionPoints
            // play no part then.
            if (Remove)
                layer.RemoveBeacon(ID);
            else
                layer.AddBeacon(new VisionBeacon(int.MaxValue) { Position = Position, ID = ID, VisionPoints = VisionPoints });
            _map.BroadcastChanges();
        }

        public override string ToString()
        {
            return string.Format("{0} beacon {1} of team {2}", Remove ? "Remove" : "Place", ID, Team);
        }
    }
}
