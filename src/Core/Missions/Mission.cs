using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Actions;

namespace GalsaNia.BW.Game.Core.Missions
{
    public class Mission
    {
        public List<MissionTarget> MissionTargets { get; set; }
        public event EventHandler<MissionEndEventArgs> MissionEnded;
        public MissionBadges Badges { get; set; }
        public event EventHandler<MissionTargetEventArgs> MissionTargetChanged;

        public void EndMission(Missions.Mission.IMissionEnd missionEnd) { throw new NotImplementedException(); }

        public interface IMissionEnd
        {
            bool IsTeamVictorious(int playerTeam);
        }
    }
}
