using System.Linq;

namespace GalsaNia.BW.Game.Core.Units.Filter
{
    public class LastCreated : IUnitFilter
    {
        /// <summary>
        /// The last created unit is the one with the highest id.
        /// </summary>
        public bool Match(Unit unit)
        {
            return unit != null && unit.Manager.GetUnits().Max(each => each.Id) == unit.Id;
        }
    }
}
