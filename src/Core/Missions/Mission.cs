/*
 * Holds a mission's targets and badge manager and ties the life of the targets to the processor's
 * start and stop events. Targets are initialized on start and deinitialized on stop, and _running
 * tells SetTargets which of these applies when targets are swapped mid-game. Each target's Changed
 * and StateChanged events are relayed as MissionTargetChanged. When a winning target changes state
 * to Success, EndMission runs and raises MissionEnded.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Core.Missions
{
    /// <summary>
    /// The map's goals and badges. The targets follow the game while it runs: started with it,
    /// stopped with it. A winning target that succeeds ends the mission with its team as winner.
    /// </summary>
    public class Mission
    {
        private readonly GameProcessor _processor;
        private readonly UnitManager _units;
        private readonly List<MissionTarget> _targets;
        /// <summary>
        /// True between game start and stop; it decides whether SetTargets must init or deinit
        /// targets.
        /// </summary>
        private bool _running;

        public event EventHandler<MissionEndEventArgs> MissionEnded;
        public event EventHandler<MissionTargetEventArgs> MissionTargetChanged;

        public Mission(GameProcessor processor, UnitManager units)
        {
            _processor = processor;
            _units = units;
            _targets = new List<MissionTarget>();
            Badges = new BadgeManager();
            // Because these handlers are hooked at construction, targets set before the game
            // starts are initialized by OnGameStarted.
            _processor.GameStarted += OnGameStarted;
            _processor.GameStopped += OnGameStopped;
        }

        /// <summary>
        /// Returns the internal list itself; only targets passed through SetTargets get their
        /// events relayed.
        /// </summary>
        public List<MissionTarget> MissionTargets
        {
            get { return _targets; }
        }

        public BadgeManager Badges { get; private set; }

        /// <summary>
        /// Replaces the targets; while the game runs the old ones stop and the new ones start.
        /// </summary>
        internal void SetTargets(IEnumerable<MissionTarget> targets)
        {
            foreach (MissionTarget target in _targets)
            {
                // Old targets are deinitialized only while running, since only then were they
                // initialized, and they are unhooked either way.
                if (_running)
                    target.Deinit();
                target.Changed -= OnTargetChanged;
                target.StateChanged -= OnTargetStateChanged;
            }
            // Clearing comes before AddRange, so passing MissionTargets itself as the argument
            // leaves the list empty.
            _targets.Clear();
            _targets.AddRange(targets);
            foreach (MissionTarget target in _targets)
            {
                target.Changed += OnTargetChanged;
                target.StateChanged += OnTargetStateChanged;
                if (_running)
                    target.Init(_processor, _units);
            }
        }

        public void EndMission(Missions.Mission.IMissionEnd missionEnd)
        {
            Logger.Log("Mission ended", LogLevel.Log);
            var handler = MissionEnded;
            if (handler != null)
                handler(this, new MissionEndEventArgs(missionEnd));
        }

        private void OnGameStarted(object sender, GameProcessorEventArgs e)
        {
            _running = true;
            foreach (MissionTarget target in _targets)
                target.Init(_processor, _units);
        }

        private void OnGameStopped(object sender, EventArgs e)
        {
            // A stop without a matching start is ignored, so targets are not deinitialized twice.
            if (!_running)
                return;
            _running = false;
            foreach (MissionTarget target in _targets)
                target.Deinit();
        }

        private void OnTargetChanged(object sender, EventArgs e)
        {
            // The two flags here are the reverse of those in OnTargetStateChanged, which lets
            // listeners tell a progress change from a state change.
            FireTargetChanged(new MissionTargetEventArgs((MissionTarget)sender, false, true));
        }

        private void OnTargetStateChanged(object sender, EventArgs e)
        {
            var target = (MissionTarget)sender;
            FireTargetChanged(new MissionTargetEventArgs(target, true, false));
            // Only a winning target ends the mission, and only on reaching Success; its Team
            // becomes the one victorious team.
            if (target.Fullfilled && target.IsWinningCondition)
                EndMission(new MissionSucceded(target.Team));
        }

        private void FireTargetChanged(MissionTargetEventArgs e)
        {
            var handler = MissionTargetChanged;
            if (handler != null)
                handler(this, e);
        }

        public interface IMissionEnd
        {
            /// <summary>
            /// Decides for each team whether it won; MissionSucceded and MissionFailed answer this
            /// in opposite ways for their team.
            /// </summary>
            bool IsTeamVictorious(int playerTeam);
        }
    }
}
