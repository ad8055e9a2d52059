/*
 * Combines its filters with a logical AND, stopping at the first filter that rejects the unit.
 */
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Units.Filter
{
    public class MatchAll : IUnitFilter
    {
        public MatchAll()
        {
            Filters = new List<IUnitFilter>();
        }

        public List<IUnitFilter> Filters { get; set; }

        /// <summary>
        /// An empty Filters list matches every unit.
        /// </summary>
        public bool Match(Unit unit)
        {
            // Filters run in list order. If the list itself is null, or holds a null entry that is
            // reached, the check throws.
            foreach (IUnitFilter filter in Filters)
            {
                if (!filter.Match(unit))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
