using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Missions.Abilities
{
    public class PlayerAbilities
    {
        public int OrbitalSupportCount { get; set; }

        public void RequestOrbitalSupport(List<OrbitalSupportUnit> dropSquad) { throw new NotImplementedException(); }
    }
}
