/*
 * Matches non-null units whose SquadName equals the filter's exactly. A null name on both sides
 * also counts as a match.
 */
namespace GalsaNia.BW.Game.Core.Units.Filter
{
    public class BelongsToSquad : IUnitFilter
    {
        public string SquadName { get; set; }

        public bool Match(Unit unit)
        {
            return unit != null && unit.SquadName == SquadName;
        }
    }
}
