/*
 * Request body that asks for the players of the game with this id.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer {
	public class GetPlayersRequest {
		private int _gameId;
		public int gameId {
			get { return _gameId; }
			set { _gameId = value; }
		}
	}
}
