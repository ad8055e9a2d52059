using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Core.Model {	
	/// <summary>
	/// Profile data for one user as returned by the game service; field names follow the service's
	/// naming.
	/// </summary>
	public class OnlineProfile {
		public OnlineUser user;
		/// <summary>
		/// Multiplayer stats
		/// </summary>
		public OnlineMPStats mp_stats;
		
		/// <summary>
		/// Kept apart from played_matches, which may also count matches still running.
		/// </summary>
		public int finished_matches;
		
		/// <summary>
		/// Matches played
		/// </summary>
		public int played_matches;
		public int won_matches;
		
		/// <summary>
		/// true if this user is on watchlist of requesting user
		/// </summary>
		public bool on_watchlist;
		
		/// <summary>
		/// true if this user is on blocklist of requesting user
		/// </summary>
		public bool on_blocklist;
	}
}
