/*
 * Plain data holder for one user's rating of a map, with the rating value, a comment and a
 * revision number. Each is exposed through a get/set property over a private field.
 */
using System;

namespace GalsaNia.BW.Game.Core.Model
{
	public class MapRating
	{
		private OnlineUser _user;
        private Int32 _map_id;
        private Int32 _rating;
        private string _comment;
        private Int32 _revision;

        public OnlineUser user { get { return _user; } set { _user = value; } }
        public Int32 map_id { get { return _map_id; } set { _map_id = value; } }
        public Int32 rating { get { return _rating; } set { _rating = value; } }
        public string comment { get { return _comment; } set { _comment = value; } }
        public Int32 revision { get { return _revision; } set { _revision = value; } }
	}
}
