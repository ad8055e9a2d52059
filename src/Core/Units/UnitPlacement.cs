/*
 * Tracks where a unit sits on a hex map and which hexes it covers, and keeps the map's unit and
 * navigation layers in step. Covered hexes are stored in unit-local space and turned into map
 * hexes on demand by rotating them by the facing and offsetting them from the anchor position.
 * PlaceOnMap records the layers and signs the unit in, SetPosition signs it out at the old spot
 * and in at the new one, and RemoveFromMap signs it out and detaches it. Placement and removal
 * raise their events after the layers are updated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Core.Units.UnitEventArgs;
using Pixelpracht.Geometry2D;

namespace GalsaNia.BW.Game.Core.Units
{
    public class UnitPlacement
    {
        private UnitLayer _layer;
        private NavLayer _navLayer;
        private Unit _unit = null;
        private Hex _position = new Hex();
        private Hex _lastPosition = new Hex();
        private SegmentDirection _direction = SegmentDirection.North;

        private Map _map = null;

        private event EventHandler<UnitEventArgs.UnitEventArgs> PlacedOnMapInvoker;
        public event EventHandler<UnitEventArgs.UnitEventArgs> PlacedOnMap
        {
            add { PlacedOnMapInvoker += value; }
            remove { PlacedOnMapInvoker -= value; }
        }

        private event EventHandler<UnitEventArgs.UnitEventArgs> RemovedFromMapInvoker;
        public event EventHandler<UnitEventArgs.UnitEventArgs> RemovedFromMap
        {
            add { RemovedFromMapInvoker += value; }
            remove { RemovedFromMapInvoker -= value; }
        }

        private HashSet<Hex> _blockedHexes;
        /// <summary>
        /// This is enumerated lazily, so each pass reflects the current position and facing.
        /// </summary>
        public IEnumerable<Hex> BlockedHexes { get { return GetBlockedHexesRelativeTo(_position); } }

        /// <summary>
        /// This uses the current facing; only the anchor is replaced.
        /// </summary>
        public IEnumerable<Hex> GetBlockedHexesRelativeTo(Hex position)
        {
            if (_blockedHexes == null)
                yield break;

            foreach (Hex localHex in _blockedHexes)
                yield return LocalToGlobalHex(localHex, position, _direction);
        }

        public IEnumerable<Hex> GetBlockedHexesRelativeTo(Hex position, SegmentDirection direction)
        {
            if (_blockedHexes == null)
                yield break;

            foreach (Hex localHex in _blockedHexes)
                yield return LocalToGlobalHex(localHex, position, direction);
        }

        /// <summary>
        /// This is a linear scan, and each call recomputes the mapped hexes.
        /// </summary>
        public bool IsBlocked(Hex field)
        {
            foreach (Hex hex in BlockedHexes)
                if (hex == field) 
                    return true;
            return false;
        }

        /// <summary>
        /// The hex is in local space, and it reaches the layers only at the next sign-in through
        /// PlaceOnMap or SetPosition.
        /// </summary>
        public void AddBlockedHex(Hex localSpaceHex)
        {
            if (_blockedHexes == null)
                _blockedHexes = new HashSet<Hex>();

            _blockedHexes.Add(localSpaceHex);
        }

        public UnitPlacement(Unit unit, IEnumerable<Hex> blockedHexes)
        {
            _unit = unit;
            _blockedHexes = new HashSet<Hex>();
            // The anchor hex is always covered. Passing (0,0) again, or duplicates, adds nothing,
            // so blockedHexes {(0,0),(1,0)} yields two entries.
            _blockedHexes.Add(new Hex(0, 0));
            if (blockedHexes != null)
                _blockedHexes.UnionWith(blockedHexes);
        }

        public Hex LocalToGlobalHex(Hex localHex)
        {
            return LocalToGlobalHex(localHex, _position, _direction);
        }

        private Hex LocalToGlobalHex(Hex localHex, Hex referencePos, SegmentDirection referenceDirection)
        {
            NonOrthoCoordinates referenceCoords = new NonOrthoCoordinates(referencePos);
            NonOrthoCoordinates hexCoords = new NonOrthoCoordinates(localHex);

            // The local offset is rotated by the facing's integer value before it is added to the
            // anchor, so the footprint turns with the unit.
            hexCoords = NonOrthoCoordinates.Rotate(hexCoords, (int)referenceDirection);
            
            return new Hex(referenceCoords + hexCoords);
        }

        private void SignIn()
        {
            // While _layer or _navLayer is null, such as before the first PlaceOnMap or after
            // RemoveFromMap, nothing is registered or deregistered.
            if (_navLayer == null || _layer == null)
                return;
            foreach (Hex hex in BlockedHexes)
                _navLayer.RegisterBlocker(hex, _unit);
            _layer.AddMultiple(_unit, BlockedHexes);
        }

        private void SignOut()
        {
            if (_navLayer == null || _layer == null)
                return;
            foreach (Hex hex in BlockedHexes)
                _navLayer.DeregisterBlocker(hex, _unit);
            _layer.RemoveMultiple(_unit, BlockedHexes);
        }

        public void PlaceOnMap(Map map, Hex field, SegmentDirection dir)
        {
            _map = map;
            _layer = map.Units;
            _navLayer = map.Navigation;
            _position = field;
            _direction = dir;
            // The fields are set before SignIn because BlockedHexes is computed from _position and
            // _direction.
            SignIn();

            if (PlacedOnMapInvoker != null)
                PlacedOnMapInvoker(this, new UnitEventArgs.UnitEventArgs(_unit));
        }

        public void RemoveFromMap()
        {
            // This must run before _layer is cleared, or SignOut would skip and leave the unit
            // registered.
            SignOut();
            _layer = null;
            _map = null;

            if (RemovedFromMapInvoker != null)
                RemovedFromMapInvoker(this, new UnitEventArgs.UnitEventArgs(_unit));
        }

        public void SetPosition(Hex pos, SegmentDirection dir)
        {
            // Signing out before the fields change removes exactly the hexes registered at the old
            // position and facing.
            SignOut();
            _lastPosition = _position;
            _position = pos;
            _direction = dir;
            SignIn();
        }

        public Hex Position { get { return _position; } }
        public Hex LastPosition { get { return _lastPosition; } }
        public SegmentDirection Direction { get { return _direction; } }

        public Map Map { get { return _map; } }

        public bool IsOnMap
        {
            // This depends on the unit layer alone.
            get { return _layer != null; }
        }

        public int Team
        {
            get { return _unit.Team; }
        }

        public int GetDistance(Hex hex)
        {
            return _position.Distance(hex);
        }

        public int GetDistance(Unit targetUnit)
        {
            // The distance is measured from anchor to anchor.
            return GetDistance(targetUnit.Placement.Position);
        }

        public IEnumerable<Unit> GetNeighbours()
        {
            // This looks around the anchor hex only, not the whole footprint.
            return _layer == null ? Enumerable.Empty<Unit>() : _layer.GetAdjacentData(_position);
        }

        public bool IsForwardNeighbour(Hex hex)
        {
            return Position.IsForwardNeighbour(Direction, hex);
        }

        public bool IsBackwardNeighbour(Hex hex)
        {
            return Position.IsBackwardNeighbour(Direction, hex);
        }
    }
}
