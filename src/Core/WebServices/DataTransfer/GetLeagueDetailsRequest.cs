/*
 * Request payload that names a league by its id so its details can be asked for.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer {
    public class GetLeagueDetailsRequest {
        
        private int _league_id;

        public int league_id {
            get { return _league_id; }
            set { _league_id = value; }
        }
	}
}
