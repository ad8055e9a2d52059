/*
 * A trigger action that gives every listed hex field the ground id GroundID on the map. Execute
 * writes each field into the map's Grounds and then calls BroadcastChanges once, after the loop
 * rather than for each field.
 */
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Game;

namespace GalsaNia.BW.Game.Core.Actions
{
    /// <summary>
    /// Gives the fields the ground with the map id GroundID.
    /// </summary>
    public class ChangeGround : GalsaNia.BW.Game.Core.Triggers.Action
    {
        private Map _map;

        public int GroundID { get; set; }
        public List<Hex> Fields { get; set; }

        public ChangeGround()
        {
            // Fields starts empty rather than null, so Execute and ToString also work on an action
            // with no fields. Execute then only broadcasts.
            Fields = new List<Hex>();
        }

        public override void RegisterWithGame(GameInstance game)
        {
            base.RegisterWithGame(game);
            _map = game.Map;
        }

        public override void Execute(Triggers.IEventContext e)
        {
            foreach (Hex field in Fields)
                _map.Grounds[field] = GroundID;
            _map.BroadcastChanges();
        }

        public override string ToString()
        {
            return string.Format("Change {0} fields to ground {1}", Fields.Count, GroundID);
        }
    }
}
