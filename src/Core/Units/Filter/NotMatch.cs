/*
 * Unit filter that inverts the inner UnitFilter; the inner filter must be set before Match, or it
 * throws.
 */
namespace GalsaNia.BW.Game.Core.Units.Filter
{
    public class NotMatch : IUnitFilter
    {
        public IUnitFilter UnitFilter { get; set; }

        public bool Match(Unit unit)
        {
            return !this.UnitFilter.Match(unit);
        }

        public override string ToString()
        {
            return string.Format("NOT {{{0}}}", this.UnitFilter);
        }
    }
}
