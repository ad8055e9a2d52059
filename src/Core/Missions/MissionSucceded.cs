using System;

namespace GalsaNia.BW.Game.Core.Missions
{
    public class MissionSucceded : Mission.IMissionEnd
    {
        public MissionSucceded(int winner) { }

        public bool IsTeamVictorious(int playerTeam) { throw new NotImplementedException(); }
    }
}
