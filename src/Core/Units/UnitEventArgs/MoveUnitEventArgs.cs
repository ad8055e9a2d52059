/*
 * Event data for a unit moving along a path of hexes, with a stop index, a direction flag and a
 * movement identifier kept in a public field instead of a property.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Units.UnitEventArgs
{
    public class MoveUnitEventArgs : UnitOrderVisualisationEventArgs
    {
        public Guid _movementId;

        public MoveUnitEventArgs(Unit unit, IEnumerable<Hex> path, int stopIndex, bool forward, Guid movementId) : base(unit)
        {
            Path = path;
            StopIndex = stopIndex;
            Forward = forward;
            _movementId = movementId;
        }

        public IEnumerable<Hex> Path { get; set; }
        public int StopIndex { get; set; }
        public bool Forward { get; set; }
    }
}
