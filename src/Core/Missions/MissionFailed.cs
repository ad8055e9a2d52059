using System;

namespace GalsaNia.BW.Game.Core.Missions
{
    public class MissionFailed : Mission.IMissionEnd
    {
        public MissionFailed(int team) { }

        public bool IsTeamVictorious(int playerTeam) { throw new NotImplementedException(); }
    }
}
