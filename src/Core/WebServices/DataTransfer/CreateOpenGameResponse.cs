/*
 * Response body with the created game's id and its ranked flag.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer {
	public class CreateOpenGameResponse {
		public int id;
		public bool ranked;
	}
}
