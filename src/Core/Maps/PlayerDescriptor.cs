/*
 * A player slot on a map: team, faction, player type and allied teams.
 */
namespace GalsaNia.BW.Game.Core.Maps
{
    public class PlayerDescriptor
    {
        public int Team { get; set; }
        public string Faction { get; set; }
        public Game.PlayerType PlayerType { get; set; }
        public int[] AlliedTeams { get; set; }
    }
}
