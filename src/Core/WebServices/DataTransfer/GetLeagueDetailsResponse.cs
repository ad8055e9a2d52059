/*
 * Response payload that pairs a league with an array of member profiles, each behind a plain
 * get/set property.
 */
using GalsaNia.BW.Game.Core.League;
using GalsaNia.BW.Game.Core.Model;

namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer {
	public class GetLeagueDetailsResponse {

		private OnlineLeague _league;
		private OnlineProfile[] _member;

		public OnlineLeague league {
			get { return _league; }
			set { _league = value; }
		}

		public OnlineProfile[] member {
		    get { return _member; }
		    set { _member = value; }
		}
	}
}
