/*
 * Request body for creating an open online game. It carries the players, a map given by guid and
 * data, the game name, the maximum response time and a flag asking for a ranked game.
 */
using GalsaNia.BW.Game.Core.Model;

namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer {
	public class CreateOpenGameRequest {
		private OnlineGamePlayer[] _players;
		public OnlineGamePlayer[] players
		{
			get { return _players; }
			set { _players = value; }
		}

		private string _mapGuid;
		public string mapGuid
		{
			get { return _mapGuid; }
			set { _mapGuid = value; }
		}

		private string _mapData;
		public string mapData
		{
			get { return _mapData; }
			set { _mapData = value; }
		}

		private string _name;
		public string name
		{
			get { return _name; }
			set { _name = value; }
		}

		private int _maxResponseTime;
		public int maxResponseTime
		{
			get { return _maxResponseTime; }
			set { _maxResponseTime = value; }
		}

		/// <summary>
		/// The matching CreateOpenGameResponse returns a separate ranked field alongside the game
		/// id.
		/// </summary>
		private bool _tryRanked;
		public bool tryRanked
		{
			get { return _tryRanked; }
			set { _tryRanked = value; }
		}
	}
}
