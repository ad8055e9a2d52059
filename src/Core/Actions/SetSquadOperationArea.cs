using System;
using GalsaNia.BW.Game.Core.AI;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Triggers;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Utils;
using Action = GalsaNia.BW.Game.Core.Triggers.Action;

namespace GalsaNia.BW.Game.Core.Actions
{
	/// <summary>
	/// Trigger action that sets the operation-area reference point of the named squad for every
	/// player agent.
	/// </summary>
	public class SetSquadOperationArea : Action
	{
        private AiManager _ai;

	    public Hex CenterHex { get; set; }
	    public string SquadName { get; set; }

        public override void RegisterWithGame(GameInstance game)
        {
            base.RegisterWithGame(game);
            this._ai = game.Ai;
        }

        public override void Execute(IEventContext e)
		{
		    var refpoint = CenterHex;
		    // A null or negative-coordinate CenterHex means unset; the hex is then taken from the
		    // triggering event.
		    if (CenterHex == null || CenterHex.X < 0 || CenterHex.Y < 0) // is not set
		    {
		        refpoint = e.GetValue<Hex>();
		    }

			// get squad - assumes it's available for all players since this is what the UI uses to set the selection areas atm
			foreach (var player in _ai.PlayerAgents)
            {
                var squad = player.GetSquad(SquadName);
                if (squad != null)
                    squad.OperationAreaRefPoint = refpoint;
            }
		}

		public override string ToString()
		{
			// Shows the configured CenterHex, not the event hex used when it is unset.
			return string.Format("Set Operation Area of squad {0} to {1}", SquadName, CenterHex);
		}
	}
}
