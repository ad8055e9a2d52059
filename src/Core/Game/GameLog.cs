using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Game
{
    public class GameLog
    {
        public List<RoundLog> Rounds { get; set; }

        public void Load(List<RoundLog> rounds) { throw new NotImplementedException(); }

        public void Reset() { throw new NotImplementedException(); }
    }
}
