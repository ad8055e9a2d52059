/*
 * Plain data record linking a user id to a watched friend's id and name.
 */
using System;

namespace GalsaNia.BW.Game.Core.Messaging
{
	public class WatchlistEntry
	{
		public Int32 id;
		public Int32 user_id;
		public Int32 friend_id;
        public string friend_name;
	}
}
