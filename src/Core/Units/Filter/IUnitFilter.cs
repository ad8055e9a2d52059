/*
 * A predicate over units: Match returns true for each unit that passes.
 */
namespace GalsaNia.BW.Game.Core.Units.Filter
{
    public interface IUnitFilter
    {
        bool Match(Unit unit);
    }
}
