/*
 * Event argument carrying one hex in a public, reassignable field.
 */
using System;

namespace GalsaNia.BW.Game.Core
{
    public class HexEventArgs : EventArgs
    {
        public Hex Hex;
        public HexEventArgs(Hex hex)
        {
            Hex = hex;
        }
    }
}
