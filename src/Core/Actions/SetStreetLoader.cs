/*
 * SetStreet writes one street id into the map's street table for each listed hex, then broadcasts
 * the change once. Its loader stores the id as a "street" attribute and each hex as a "field"
 * child with x and y. The map is captured in RegisterWithGame, so that call must precede Execute.
 */
using System;
using System.Linq;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Triggers;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Filter;
using Action = GalsaNia.BW.Game.Core.Triggers.Action;

namespace GalsaNia.BW.Game.Core.Actions
{

    /// <summary>
    /// Lays the street with map id StreetID on the fields (0 takes the street away).
    /// </summary>
    public class SetStreet : Action
    {
        private Map _map;

        public int StreetID { get; set; }
        public System.Collections.Generic.List<Hex> Fields { get; set; }

        public SetStreet()
        {
            // Created here so that Load can add fields straight away, and so that an action with
            // no fields reports a count of zero.
            Fields = new System.Collections.Generic.List<Hex>();
        }

        public override void RegisterWithGame(GameInstance game)
        {
            base.RegisterWithGame(game);
            _map = game.Map;
        }

        public override void Execute(IEventContext e)
        {
            // A hex listed twice is simply assigned twice. An empty list changes nothing but still
            // triggers the broadcast below.
            foreach (Hex field in Fields)
                _map.Streets[field] = StreetID;
            _map.BroadcastChanges();
        }

        public override string ToString()
        {
            return string.Format("Set street {0} on {1} fields", StreetID, Fields.Count);
        }
    }

    public class SetStreetLoader : ILoader<Action>
    {
        private const string TypeKey = "SetStreet";

        public string Name
        {
            get { return "Set a street"; }
        }

        public Action CreateNew()
        {
            return new SetStreet();
        }

        public Action Load(IGraphSerializer serializer)
        {
            // Nodes of other types belong to other loaders.
            if (serializer.GetAttribute("type", "") != TypeKey)
                return null;
            var action = new SetStreet { StreetID = serializer.GetAttribute<int>("street", 0) };
            // Fields come back in the order Save wrote them. A child missing x or y falls back to
            // 0, so a child with only x=3 becomes Hex(3, 0).
            foreach (IGraphSerializer child in serializer.GetChildNodes("field"))
                action.Fields.Add(new Hex(child.GetAttribute<int>("x", 0), child.GetAttribute<int>("y", 0)));
            return action;
        }

        public bool Save(Action item, IGraphSerializer serializer)
        {
            var action = item as SetStreet;
            if (action == null)
                return false;
            serializer.SetAttribute("type", TypeKey);
            serializer.SetAttribute("street", action.StreetID);
            // One child per hex, so a list of three hexes gives three "field" nodes.
            foreach (Hex field in action.Fields)
            {
                IGraphSerializer child = serializer.CreateChildNode("field");
                child.SetAttribute("x", field.X);
                child.SetAttribute("y", field.Y);
            }
            return true;
        }
    }
}
