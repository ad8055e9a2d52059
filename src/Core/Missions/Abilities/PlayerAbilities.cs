using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Missions.Abilities
{
    /// <summary>
    /// What a player may call in during a mission; counts the orbital drops requested.
    /// </summary>
    public class PlayerAbilities
    {
        private readonly Map _map;

        public PlayerAbilities(Map map)
        {
            _map = map;
        }

        public int OrbitalSupportCount { get; set; }

        public void RequestOrbitalSupport(List<OrbitalSupportUnit> dropSquad)
        {
            OrbitalSupportCount++;
            OrbitalSupport.RequestOrbitalSupport(new OrbitalDropSquad(_map, dropSquad));
        }
    }
}
