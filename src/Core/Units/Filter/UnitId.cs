/*
 * Unit filter that matches a unit only when its Id equals this filter's Id; ToString gives text
 * like "Id 5".
 */
namespace GalsaNia.BW.Game.Core.Units.Filter
{
	public class UnitId : IUnitFilter
	{
		public int Id { get; set; }
		
		public bool Match( Unit unit )
		{
			return ( unit.Id == Id );
		}

		public override string ToString()
		{
			return "Id " + Id;
		}

	}
}
