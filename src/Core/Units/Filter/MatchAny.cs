/*
 * A unit filter that matches a unit when at least one of its child filters matches, so with no
 * child filters it matches nothing.
 */
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.BW.Game.Core.Units.Filter
{
    public class MatchAny : IUnitFilter
    {
        #region IUnitFilter Members

        public bool Match(Unit unit)
        {
            foreach (IUnitFilter filter in Filters)
            {
                if (filter.Match(unit))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion
        public List<IUnitFilter> Filters { get; set;}
        public MatchAny()
        {
            Filters = new List<IUnitFilter>();
        }

        public override string ToString()
        {
            if (Filters.Count == 0)
                return string.Empty;
            string united = Filters.Aggregate<IUnitFilter, string>(string.Empty, (soFar, each) => soFar + each + " OR ");
            // Cuts off the trailing " OR " of four characters, so filters A and B give "Any of {A
            // OR B}".
            united = united.Substring(0, united.Length - 4);
            return string.Format("Any of {{{0}}}", united);
        }
    }
}
