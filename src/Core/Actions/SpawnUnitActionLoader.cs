/*
 * SpawnUnit creates a unit of a template for a team on a hex, facing a direction, through the unit
 * manager, then broadcasts the map change. Its loader stores template, team, x, y and direction as
 * attributes. The unit manager and map are taken in RegisterWithGame, which therefore has to
 * precede Execute.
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
    /// Puts a new unit of the template on the field for the team.
    /// </summary>
    public class SpawnUnit : Action
    {
        private UnitManager _units;
        private Map _map;

        public string Template { get; set; }
        public int Team { get; set; }
        public Hex Field { get; set; }
        public SegmentDirection Direction { get; set; }

        public override void RegisterWithGame(GameInstance game)
        {
            base.RegisterWithGame(game);
            _units = game.Units;
            _map = game.Map;
        }

        public override void Execute(IEventContext e)
        {
            // The id is requested from the unit manager on each run instead of being stored in the
            // action, so a trigger that fires twice asks for two ids.
            _units.Spawn(_units.GetFreeUnitId(), Template, Team, Field, Direction);
            _map.BroadcastChanges();
        }

        public override string ToString()
        {
            return string.Format("Spawn {0} of team {1} at {2}", Template, Team, Field);
        }
    }

    public class SpawnUnitActionLoader : ILoader<Action>
    {
        private const string TypeKey = "SpawnUnit";

        public string Name
        {
            get { return "Spawn a unit"; }
        }

        public Action CreateNew()
        {
            return new SpawnUnit();
        }

        public Action Load(IGraphSerializer serializer)
        {
            // Nodes of other types belong to other loaders.
            if (serializer.GetAttribute("type", "") != TypeKey)
                return null;
            // Missing team, x or y read as 0, and a missing direction reads as North. A direction
            // name that is not a SegmentDirection member makes Enum.Parse throw.
            return new SpawnUnit
            {
                Template = serializer.GetAttribute("template", ""),
                Team = serializer.GetAttribute<int>("team", 0),
                Field = new Hex(serializer.GetAttribute<int>("x", 0), serializer.GetAttribute<int>("y", 0)),
                Direction = (SegmentDirection)Enum.Parse(typeof(SegmentDirection), serializer.GetAttribute("direction", SegmentDirection.North.ToString()))
            };
        }

        public bool Save(Action item, IGraphSerializer serializer)
        {
            var action = item as SpawnUnit;
            if (action == null)
                return false;
            serializer.SetAttribute("type", TypeKey);
            serializer.SetAttribute("template", action.Template);
            serializer.SetAttribute("team", action.Team);
            serializer.SetAttribute("x", action.Field.X);
            serializer.SetAttribute("y", action.Field.Y);
            // Direction goes out by member name, the form Enum.Parse reads back in Load.
            serializer.SetAttribute("direction", action.Direction.ToString());
            return true;
        }
    }
}
