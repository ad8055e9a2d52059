/*
 * A trigger action that ends the mission for Team. It passes a MissionSucceded or a MissionFailed
 * result to the mission saved by RegisterWithGame, chosen by Success.
 */
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Missions;

namespace GalsaNia.BW.Game.Core.Actions
{
    /// <summary>
    /// Ends the mission: with Success the team wins, otherwise the team is defeated.
    /// </summary>
    public class EndMission : GalsaNia.BW.Game.Core.Triggers.Action
    {
        private Mission _mission;

        public int Team { get; set; }
        public bool Success { get; set; }

        public override void RegisterWithGame(GameInstance game)
        {
            base.RegisterWithGame(game);
            _mission = game.Mission;
        }

        public override void Execute(Triggers.IEventContext e)
        {
            // Success true ends the mission with MissionSucceded for Team, and false ends it with
            // MissionFailed for the same team.
            if (Success)
                _mission.EndMission(new MissionSucceded(Team));
            else
                _mission.EndMission(new MissionFailed(Team));
        }

        public override string ToString()
        {
            return string.Format("End the mission: team {0} {1}", Team, Success ? "wins" : "loses");
        }
    }
}
