using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Units.Filter
{
    public class MatchAll : IUnitFilter
    {
        public List<IUnitFilter> Filters { get; set; }

        public bool Match(Unit unit) { throw new NotImplementedException(); }
    }
}
