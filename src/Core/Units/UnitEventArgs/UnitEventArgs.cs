using System;

namespace GalsaNia.BW.Game.Core.Units.UnitEventArgs
{
    public class UnitEventArgs : System.EventArgs
    {
        public UnitEventArgs(Unit unit) { }

        public GalsaNia.BW.Game.Core.Units.Unit Unit { get; set; }
        public UnitEventArgs() { }
    }
}
