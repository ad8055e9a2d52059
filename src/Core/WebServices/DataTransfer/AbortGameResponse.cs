/*
 * Response body that reports whether the abort succeeded.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer {
	public class AbortGameResponse {
		public bool success;
	}
}
