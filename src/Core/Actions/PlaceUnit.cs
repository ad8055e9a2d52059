/*
 * A trigger action that puts a unit on the map, plus a loader that reads and writes it as
 * attributes. The unit comes from UnitId or, when UnitId is -1, from the event context.
 * RegisterWithGame must run before Execute to capture the unit manager and the map. A unit with a
 * MovementModule goes to the closest placeable field within Range of Field; any other unit goes
 * only on Field itself, and only when nothing occupies it. After placement the unit's turn start
 * runs and the map broadcasts its changes.
 */
using System;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Triggers;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Modules;
using Action = GalsaNia.BW.Game.Core.Triggers.Action;

namespace GalsaNia.BW.Game.Core.Actions
{
    /// <summary>    Places an unit on the map. Optionally find a unit. </summary>
    public class PlaceUnit : Action
    {
        #region Properties

        /// <summary>
        /// -1 means "use the context's unit". The loader defaults to -1 and Save leaves the
        /// attribute out for it, so the value survives a round trip.
        /// </summary>
        public int UnitId { get; set; }
        public Hex Field { get; set; }
        public SegmentDirection Direction { get; set; }

        #endregion Properties

        #region Fields

        private UnitManager _units;
        private Map _map;

        #endregion Fields

        #region Action Methods

        public override void RegisterWithGame(GameInstance game)
        {
            base.RegisterWithGame(game);
            _units = game.Units;
            _map = game.Map;
        }

        public override void Execute(IEventContext e)
        {
            Unit unit = null;

            if (UnitId == -1)
            {
                // When no Id is set, try to find an unit
                unit = e.GetValue<Unit>("unit");
            }
            else
            {
                unit = _units.GetUnitById(UnitId);
            }

            if (unit != null)
            {
                MovementModule module = unit.Modules.FindFirst<MovementModule>();
                // Filled through ref by FindClosestPlaceableField when it succeeds.
                Hex validHex = new Hex();
                NavLayer.FieldOccupationFlags flags = NavLayer.FieldOccupationFlags.NONE;
			
				// If a module exists but no field is found, the else-if is not tried and the unit
				// stays off the map without any error.
				if (module != null && module.FindClosestPlaceableField(Field, Range, flags, ref validHex))
				{
					unit.AddToMap(_map, validHex, Direction);
					unit.TurnStarted(unit.OwnerPlayer, false);
					_map.BroadcastChanges();
				}
                else if (module == null && _map.Navigation.GetOccupation(unit, Field) == NavLayer.FieldOccupationFlags.NONE)
                {
                    unit.AddToMap(_map, Field, Direction);
                    unit.TurnStarted(unit.OwnerPlayer, false);
                    _map.BroadcastChanges();
                }
            }
        }

        #endregion Action Methods

        #region Object Methods
        public override string ToString()
        {
            return string.Format("Place unit {0} at {1}", UnitId, Field);
        }
        #endregion Object Methods

        /// <summary>
        /// Search range for FindClosestPlaceableField. The loader neither reads nor writes it, so a
        /// loaded action always uses 5.
        /// </summary>
        public int Range = 5;
    }

    public class PlaceUnitActionLoader : ILoader<Action>
    {
        #region ILoader<Action> Members

        public Action Load(IGraphSerializer serializer)
        {
            // Any other type attribute yields null.
            if (serializer.GetAttribute("type", "") == "PlaceUnit")
            {
                var action = new PlaceUnit();

                action.UnitId = serializer.GetAttribute<int>("unitid", -1);

                var x = serializer.GetAttribute<int>("x", 0);
                var y = serializer.GetAttribute<int>("y", 0);

                action.Field = new Hex(x, y);

                // Optional element for backwards compatibility
                if (serializer.HasAttribute("direction"))
                    action.Direction = (SegmentDirection)Enum.Parse(typeof(SegmentDirection), serializer.GetAttribute<string>("direction", null));
                else
                    action.Direction = SegmentDirection.North;

                return action;
            }
            else
            {
                return null;
            }
        }

        public bool Save(Action item, IGraphSerializer serializer)
        {
            var pua = item as PlaceUnit;

            if (pua != null)
            {
                serializer.SetAttribute("type", "PlaceUnit");

                // Omitting the attribute for -1 lets Load restore the same default.
                if (pua.UnitId != -1)
                    serializer.SetAttribute("unitid", pua.UnitId);

                serializer.SetAttribute("x", pua.Field.X);
                serializer.SetAttribute("y", pua.Field.Y);
                serializer.SetAttribute("direction", pua.Direction);

                return true;
            }
            else
            {
                return false;
            }
        }

        public Action CreateNew()
        {
            return new PlaceUnit();
        }

        public string Name
        {
            get { return "Place Unit"; }
        }

        #endregion ILoader<Action> Members
    }
}
