/*
 * Keeps a unit registered as a viewer in its team's visibility layer while it is on the map. The
 * unit's map callbacks register, update and deregister it. A team change moves it to the new
 * team's layer by signing it out and back in. The layer field doubles as the on-map flag: while it
 * is null, moves and team changes are ignored.
 */
using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Core.Units.Modules.Interfaces;

namespace GalsaNia.BW.Game.Core.Units.Modules
{
    /// <summary>
    /// Makes the unit a viewer of its team's visibility layer while it is on the map; its reach
    /// is the "vision" property.
    /// </summary>
    public class VisionModule : Module, VisibilityLayer.IViewer, IMapListener, ITeamListener
    {
        private readonly Properties.PropertySet _properties;
        private VisibilityLayer _layer;
        private Map _map;
        /// <summary>
        /// This is set after registering or updating, so during UpdateViewer it still holds the
        /// previous hex, which the layer reads through LastPosition.
        /// </summary>
        private Hex _signedInPosition;

        public VisionModule(Properties.PropertySet properties)
        {
            _properties = properties;
        }

        public Hex Position
        {
            get { return Container.Unit.Placement.Position; }
        }

        /// <summary>
        /// Where the viewer signed in last, which the layer signs it out from.
        /// </summary>
        public Hex LastPosition
        {
            get { return _signedInPosition; }
        }

        public int VisionPoints
        {
            get { return (int)_properties.Get("vision"); }
        }

        public override void Deinit()
        {
            RemoveFromMap();
            base.Deinit();
        }

        public void AddToMap(Map map, Hex field, SegmentDirection dir)
        {
            _map = map;
            _layer = map.Visibility.GetLayer(Container.Unit.Team);
            _layer.RegisterViewer(this);
            _signedInPosition = field;
        }

        public void MoveTo(Hex field, SegmentDirection dir)
        {
            if (_layer == null) return;
            _layer.UpdateViewer(this);
            _signedInPosition = field;
        }

        public void RemoveFromMap()
        {
            if (_layer == null) return;
            _layer.DeregisterViewer(this);
            _layer = null;
            _map = null;
        }

        public Unit OtherUnitMovedOnYou(Unit otherUnit)
        {
            return null;
        }

        public void ChangeTeam(int oldTeam, int newTeam, bool triggered)
        {
            if (_layer == null) return;
            // The map is saved first because RemoveFromMap clears it. AddToMap then looks up the
            // layer for the unit's current Team, so the unit's team must already hold the new
            // value.
            Map map = _map;
            RemoveFromMap();
            AddToMap(map, Container.Unit.Placement.Position, Container.Unit.Placement.Direction);
        }
    }
}
