/*
 * SpawnMapObject creates a map object from a template name, sets its field and facing, adds it to
 * the object manager and broadcasts the map change. Its loader stores template, x, y and direction
 * as attributes. The manager and map come from RegisterWithGame, which must run before Execute.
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
    /// Puts a new map object of the template on the field.
    /// </summary>
    public class SpawnMapObject : Action
    {
        private MapObjects.MapObjectManager _mapObjects;
        private Map _map;

        public string Template { get; set; }
        public Hex Field { get; set; }
        public SegmentDirection Direction { get; set; }

        public override void RegisterWithGame(GameInstance game)
        {
            base.RegisterWithGame(game);
            _mapObjects = game.MapObjects;
            _map = game.Map;
        }

        public override void Execute(IEventContext e)
        {
            // Position and direction are set before Add, so the object enters the manager already
            // placed.
            MapObjects.MapObject mapObject = _mapObjects.Create(Template);
            mapObject.Position = Field;
            mapObject.Direction = Direction;
            _mapObjects.Add(mapObject);
            // Each Execute makes one more object, so a trigger that fires repeatedly spawns one
            // object per run.
            _map.BroadcastChanges();
        }

        public override string ToString()
        {
            return string.Format("Spawn {0} at {1}", Template, Field);
        }
    }

    public class SpawnMapObjectLoader : ILoader<Action>
    {
        private const string TypeKey = "SpawnMapObject";

        public string Name
        {
            get { return "Spawn a map object"; }
        }

        public Action CreateNew()
        {
            return new SpawnMapObject();
        }

        public Action Load(IGraphSerializer serializer)
        {
            // Nodes of other types belong to other loaders.
            if (serializer.GetAttribute("type", "") != TypeKey)
                return null;
            // Missing x or y read as 0, and a missing direction falls back to North. A direction
            // string that names no SegmentDirection member makes Enum.Parse throw, so Load throws
            // instead of returning null.
            return new SpawnMapObject
            {
                Template = serializer.GetAttribute("template", ""),
                Field = new Hex(serializer.GetAttribute<int>("x", 0), serializer.GetAttribute<int>("y", 0)),
                Direction = (SegmentDirection)Enum.Parse(typeof(SegmentDirection), serializer.GetAttribute("direction", SegmentDirection.North.ToString()))
            };
        }

        public bool Save(Action item, IGraphSerializer serializer)
        {
            var action = item as SpawnMapObject;
            if (action == null)
                return false;
            serializer.SetAttribute("type", TypeKey);
            serializer.SetAttribute("template", action.Template);
            serializer.SetAttribute("x", action.Field.X);
            serializer.SetAttribute("y", action.Field.Y);
            // Written as the member name, which Enum.Parse in Load turns back into the same value.
            serializer.SetAttribute("direction", action.Direction.ToString());
            return true;
        }
    }
}
