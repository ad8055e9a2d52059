using GalsaNia.BW.Game.Core.AI;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Triggers;

namespace GalsaNia.BW.Game.Core.Actions {
    /// <summary>
    /// Activate a squad for all players
    /// </summary>
    public class ActivateSquad : Action {

        private AiManager _ai;

        /// <summary>
        /// Name of the squad to activate
        /// </summary>
        public string SquadName { get; set; }

        public ActivateSquad() {

        }

        /// <summary>
        /// Execute reads _ai, so this must run first.
        /// </summary>
        public override void RegisterWithGame(GameInstance game) {
            base.RegisterWithGame(game);

            _ai = game.Ai;
        }

        /// <summary>
        /// Looks the name up in every player's agents. Squads with that name are activated for all
        /// players, and players without one are skipped.
        /// </summary>
        public override void Execute(IEventContext context) {
            foreach (PlayerAgent player in _ai.PlayerAgents) {
                Squad squad = player.GetSquad(this.SquadName);
                if (squad != null) {
                    squad.State = Squad.SquadState.Active;
                }
            }
        }

        public override string ToString() {
            return string.Format("Activate Squad {0}", this.SquadName);
        }
    }

    /// <summary>
    /// Used to save and load <see cref="ActivateSquad"/> actions.
    /// </summary>
    public class ActivateSquadActionLoader : ILoader<Action> {

        /// <summary>
        /// Load and ActivateSquad-Action from XML-Data
        /// </summary>
        public Action Load(IGraphSerializer actionNode) {
            // Other types return null so another loader can try. A missing squad attribute gives
            // an empty name, which then matches only a squad named that way.
            if (actionNode.GetAttribute("type", "") == "ActivateSquad") {
                ActivateSquad activateSquad = new ActivateSquad();
                activateSquad.SquadName = actionNode.GetAttribute("squad", "");
                return activateSquad;
            }
            return null;
        }

        /// <summary>
        /// Save an ActivateSquad-Action to XML-Data
        /// </summary>
        public bool Save(Action action, IGraphSerializer actionNode) {
            // Declines other action types by returning false.
            ActivateSquad activateSquad = action as ActivateSquad;
            if (activateSquad != null) {
                actionNode.SetAttribute("type", "ActivateSquad");
                actionNode.SetAttribute("squad", activateSquad.SquadName);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Create a new empty ActivateSquad-Action
        /// </summary>
        public Action CreateNew() {
            return new ActivateSquad();
        }

        public string Name {
            get { return "Activate Squad"; }
        }
    }
}
