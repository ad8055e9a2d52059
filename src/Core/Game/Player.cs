using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Game
{
    public class Player
    {
        public Player(int team, PlayerType type) { }

        public PlayerType PlayerType { get; set; }
        public int Team { get; set; }
        public string Name { get; set; }
        public Pixelpracht.Drawing.Color Color { get; set; }
        public IList<int> AlliedTeams { get; set; }

        public bool HasAlly(int team2) { throw new NotImplementedException(); }
    }
}
