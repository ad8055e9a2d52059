/*
 * Holds one online game as plain data: its id, its players and its state text.
 */
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Model
{
    public class OnlineGameDescriptor
    {
        public int gameId { get; set; }
        public IEnumerable<OnlineGamePlayer> players { get; set; }
        public string state { get; set; }
    }
}
