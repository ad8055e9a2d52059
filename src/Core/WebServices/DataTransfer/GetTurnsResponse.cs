/*
 * Response body with the turns returned and a pollCooldown value.
 */
using GalsaNia.BW.Game.Core.Model;

namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer {
	public class GetTurnsResponse {
		public OnlineGameTurn[] turns;

		public int pollCooldown;
	}
}
