/*
 * Carries one achievement id as a get/set property.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer {
	public class SetAchievementRequest {

		int _achievementId;

		public int achievementId {
			get {return _achievementId;}
			set {_achievementId = value;}
		}
	}
}
