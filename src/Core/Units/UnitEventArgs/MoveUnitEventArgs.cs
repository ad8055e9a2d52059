using System;
using System.Collections.Generic;
using System.IO;

namespace GalsaNia.BW.Game.Core.Units.UnitEventArgs
{
    public class MoveUnitEventArgs : UnitOrderVisualisationEventArgs
    {
        public Guid _movementId;

        public MoveUnitEventArgs(object unit, IEnumerable<Hex> path, int v, bool forward, Guid movementId) { }

        public IEnumerable<Hex> Path { get; set; }
        public int StopIndex { get; set; }
        public bool Forward { get; set; }
    }
}
