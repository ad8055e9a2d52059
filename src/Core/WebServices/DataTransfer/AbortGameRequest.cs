/*
 * Request body that names the game to abort by its id.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer {
	public class AbortGameRequest {
		public int gameId;
	}
}
