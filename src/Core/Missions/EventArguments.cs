/*
 * Event argument types that hand event handlers either a mission target with two change flags or a
 * mission end result.
 */
using System;

namespace GalsaNia.BW.Game.Core.Missions
{
    public class MissionTargetEventArgs : EventArgs
    {
        public MissionTarget MissionTarget;
        public bool MissionTargetStateChanged;
        public bool MissionTargetChanged;

        /// <summary>
        /// The constructor takes the state flag before the target flag; both are plain bools, so
        /// swapping them at a call site still compiles.
        /// </summary>
        public MissionTargetEventArgs(MissionTarget target, bool stateChanged, bool changed)
        {
            this.MissionTarget = target;
            MissionTargetChanged = changed;
            MissionTargetStateChanged = stateChanged;
        }
    }

    public class MissionEndEventArgs : EventArgs
    {
        public Mission.IMissionEnd MissionEnd;

        public MissionEndEventArgs(Mission.IMissionEnd missionEnd)
        {
            MissionEnd = missionEnd;
        }
    }
}
