using System;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Missions.Serialization
{
    public class MissionLoader
    {
        public MissionLoader(Mission mission) { throw new NotImplementedException(); }

        public void InitializeMission(IGraphSerializer missionNode) { throw new NotImplementedException(); }

        public void SaveMission(IGraphSerializer missionNode) { throw new NotImplementedException(); }
    }
}
