/*
 * Request body for fetching turns. lastKnownTurn starts at 0.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer {
	public class GetTurnsRequest {
		public int lastKnownTurn = 0;
	}
}
