/*
 * Plain data holder for one news entry's id, source, creation time, data text and icon.
 */
using System;

namespace GalsaNia.BW.Game.Core.News
{
	public class NewsMessage
	{
		public int msgId { get; set; }
		public string Source { get; set; }
		public DateTime Created { get; set; }
		public string Data { get; set; }
		
		public string Icon { get; set; }
	}
}
