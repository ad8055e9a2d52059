/*
 * A trigger action that sets the mission of every squad with a given name across all AI player
 * agents, plus a loader that stores it as "squad" and "mission" attributes. RegisterWithGame
 * captures the AI manager and must run before Execute.
 */
using GalsaNia.BW.Game.Core.AI;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Triggers;

namespace GalsaNia.BW.Game.Core.Actions
{
    public class SetSquadMission : Action
    {
        #region Properties

        public string SquadName { get; set; }

        public Squad.SquadMission Mission
        {
            get { return _mission; }
            set { _mission = value; }
        }

        #endregion Properties

        #region Fields

        private AiManager _ai;
        private Squad.SquadMission _mission;

        #endregion Fields

        #region Action Methods

        public override void RegisterWithGame(GameInstance game)
        {
            base.RegisterWithGame(game);
            _ai = game.Ai;
        }

        /// <summary>
        /// Every player agent is searched, so squads with the same name under several agents all
        /// get the mission; agents without such a squad are skipped.
        /// </summary>
        public override void Execute(IEventContext e)
        {
            foreach (var pa in _ai.PlayerAgents)
            {
                var squad = pa.GetSquad(SquadName);

                if (squad != null)
                    squad.Mission = _mission;
            }
        }

        #endregion Action Methods

        #region Object Methods

        public override string ToString()
        {
            return string.Format("Set Mission of squad {0} to {1}", SquadName, _mission);
        }

        #endregion Object Methods
    }

    public class SetSquadMissionActionLoader : ILoader<Action>
    {
        #region ILoader<Action> Members

        public Action Load(IGraphSerializer serializer)
        {
            if (serializer.GetAttribute("type", "") == "SetSquadMission")
            {
                var action = new SetSquadMission();
                action.SquadName = serializer.GetAttribute("squad", "");
                // A missing squad attribute gives an empty name, and a missing mission gives
                // DefendSquadPosition.
                action.Mission = serializer.GetAttribute("mission", Squad.SquadMission.DefendSquadPosition);

                return action;
            }
            else
            {
                return null;
            }
        }

        public bool Save(Action item, IGraphSerializer serializer)
        {
            var action = item as SetSquadMission;

            if (action != null)
            {
                serializer.SetAttribute("type", "SetSquadMission");
                serializer.SetAttribute("squad", action.SquadName);
                // Stored as the enum value and read back through the generic GetAttribute with an
                // enum default.
                serializer.SetAttribute("mission", action.Mission);
                return true;
            }
            else
            {
                return false;
            }
        }

        public Action CreateNew()
        {
            return new SetSquadMission();
        }

        public string Name
        {
            get { return "SetSquadMission"; }
        }

        #endregion ILoader<Action> Members
    }
}
