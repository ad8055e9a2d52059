using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Missions.Serialization
{
    public class MissionTargetLoader
    {
        public virtual IEnumerable<MissionTarget> LoadTargets(Resources.IGraphSerializer serializer) { throw new NotImplementedException(); }

        public virtual bool SaveTarget(MissionTarget target, Resources.IGraphSerializer serializer) { throw new NotImplementedException(); }

        protected void InitializeBase(MissionTarget target, IGraphSerializer serializer) { throw new NotImplementedException(); }

        protected void SaveBase(MissionTarget target, IGraphSerializer missionTargetNode) { throw new NotImplementedException(); }
    }
}
