/*
 * Fires on the processor's turn-start event, filtered by the starting player's team and by the
 * processor's current round. The player is passed as "player" and the round as "round". Both
 * filters start at -1, which lets every turn through.
 */
using GalsaNia.BW.Game.Core.EventArguments;
using GalsaNia.BW.Game.Core.Game;

namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    /// <summary>
    /// Fires when a turn starts; -1 for Team or Round matches any team or round.
    /// </summary>
    public class TurnStartedTriggerEvent : TriggerEvent
    {
        private GameProcessor _processor;

        public int Team { get; set; }
        public int Round { get; set; }

        public TurnStartedTriggerEvent()
        {
            Team = -1;
            Round = -1;
        }

        public override void RegisterWithGame(GameInstance game)
        {
            // The processor is kept because the handler reads CurrentRound from it, not from the
            // event arguments.
            _processor = game.Processor;
            _processor.TurnStarted += OnTurnStarted;
        }

        public override void UnregisterFromGame()
        {
            if (_processor == null)
                return;
            _processor.TurnStarted -= OnTurnStarted;
            _processor = null;
        }

        private void OnTurnStarted(object sender, GameProcessorEventArgs e)
        {
            // Example: Team 2 with Round -1 fires at the start of every turn of a team-2 player.
            if (Team != -1 && e.Player.Team != Team)
                return;
            // Example: Round 3 with Team -1 fires for every team's turn in round 3 only.
            if (Round != -1 && _processor.CurrentRound != Round)
                return;
            OnTriggered(new ItemEventArgs<IEventContext>(new EventContext("player", e.Player, "round", _processor.CurrentRound)));
        }

        public override string ToString()
        {
            return string.Format("Turn of team {0} in round {1} started", Team, Round);
        }
    }
}
