/*
 * Event data naming a unit and the hex it entered or left.
 */
using System;

namespace GalsaNia.BW.Game.Core.Layers
{
    public class UnitFieldEventArgs : System.EventArgs
    {
        public GalsaNia.BW.Game.Core.Units.Unit Unit { get; set; }
        public Hex Field { get; set; }
    }
}
