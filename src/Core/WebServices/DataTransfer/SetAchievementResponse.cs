/*
 * Holds a boolean result and an integer result id, each as a get/set property.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer {
	public class SetAchievementResponse {

	    private bool _result;
	    private int _result_id;

	    public bool result {
			get {return _result;}
			set {_result = value;}
		}
		public int result_id {
			get {return _result_id;}
			set {_result_id = value;}
		}
	}
}
