/*
 * Response body that carries the list of players of an online game.
 */
using GalsaNia.BW.Game.Core.Model;

namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer {
	public class GetPlayersResponse {
		private OnlineGamePlayer[] _players;
		public OnlineGamePlayer[] players
		{
			get { return _players; }
			set { _players = value; }
		}
	}
}
