/*
 * Pairs an integer score value with a date.
 */
using System;

namespace GalsaNia.BW.Game.Core.Maps
{
    public struct Score
    {
        public int value;

        public DateTime date;
    }
}
