using System;

namespace GalsaNia.BW.Game.Core.Units.Filter
{
    public class UnitFilter : IUnitFilter
    {
        public string TemplateName { get; set; }
        public int? TeamId { get; set; }

        public bool Match(Unit unit) { throw new NotImplementedException(); }
    }
}
