/*
 * Describes one seat in a game: its team number, controller type, display name, colour and allied
 * teams.
 */
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Game
{
    public class Player
    {
        public Player(int team, PlayerType type)
        {
            Team = team;
            PlayerType = type;
            // A new player starts with an empty ally list.
            AlliedTeams = new List<int>();
        }

        public PlayerType PlayerType { get; set; }
        public int Team { get; set; }
        public string Name { get; set; }
        public Pixelpracht.Drawing.Color Color { get; set; }
        public IList<int> AlliedTeams { get; set; }

        /// <summary>
        /// True if the given team is one of this player's allies.
        /// </summary>
        public bool HasAlly(int team)
        {
            // A null ally list counts as having no allies instead of throwing.
            return AlliedTeams != null && AlliedTeams.Contains(team);
        }
    }
}
