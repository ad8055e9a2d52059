/*
 * Holds a single boolean result as a get/set property.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer {
	public class SetDiscardedResponse {

		bool _result;

		public bool result {
			get {return _result;}
			set {_result = value;}
		}

	}
}
