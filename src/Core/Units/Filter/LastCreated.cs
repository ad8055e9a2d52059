using System;

namespace GalsaNia.BW.Game.Core.Units.Filter
{
    public class LastCreated : IUnitFilter
    {
        public bool Match(Unit unit) { throw new NotImplementedException(); }
    }
}
