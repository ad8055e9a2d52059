/*
 * Trigger action that sets the State of one mission target chosen by name. RegisterWithGame caches
 * the game's mission, and Execute later searches that mission's targets.
 */
using System;
using System.Linq;
using GalsaNia.BW.Game.Core.Missions;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Triggers;
using Action = GalsaNia.BW.Game.Core.Triggers.Action;

namespace GalsaNia.BW.Game.Core.Actions
{
    public class SetMissionTargetState : Action
    {
        private Mission _mission;

        public MissionTarget.MissionState State { get; set; }

        public string TargetName { get; set; }

        public override void RegisterWithGame(GameInstance game)
        {
            base.RegisterWithGame(game);
            // Execute reads this cached mission, so RegisterWithGame has to run before any
            // Execute.
            _mission = game.Mission;
        }

        public override void Execute(IEventContext e)
        {
            // A null or empty name does nothing, as does a name that matches no target.
            if (string.IsNullOrEmpty(TargetName))
                return;
            // Only the first target with this exact Name changes; later duplicates keep their
            // state.
            var target = _mission.MissionTargets.FirstOrDefault(t => t.Name == TargetName);
            if (target != null)
            {
                target.State = State;
            }
        }

        public override string ToString()
        {
            return "Change State of " + TargetName + " to " + State;
        }

    }
}
