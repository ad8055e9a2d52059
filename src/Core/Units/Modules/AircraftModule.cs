/*
 * Charges an aircraft 10 fuel once per turn cycle, and destroys it through its HealthModule when
 * less than 1 fuel is left. The paid flag clears when the unit's own team starts a turn, but not
 * on a restart. The flag is saved and loaded with the game state, so a reload cannot charge again.
 */
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units.Modules.Interfaces;

namespace GalsaNia.BW.Game.Core.Units.Modules
{
    public class AircraftModule : Module, IGameProcessorListener, IGamestateListener
    {
        private HealthModule _healthModule;
        private bool _payedThisTurn;

        public override void Init(IModuleContainer moduleContainer)
        {
            base.Init(moduleContainer);
            _healthModule = moduleContainer.FindFirst<HealthModule>();
        }

        public void TurnStarted(Player player, bool isRestart)
        {
            if(player.Team != Container.Unit.Team || isRestart)
                return;
            _payedThisTurn = false;
        }

        public void TurnEnded(Player player)
        {
            if(Container.Unit.Placement.IsOnMap)
            {
                Pay();
                if(!Container.Unit.Resources.Has("fuel", 1))
                {
                    _healthModule.Destroy(Container.Unit);
                }
            }
        }

        private void Pay()
        {
            if(!_payedThisTurn)
            {
                _payedThisTurn = true;
                Container.Unit.Resources.ChangeAmount("fuel", -10);
            }
        }

        public void LoadGameState(IGraphSerializer unitNode)
        {
            IGraphSerializer aircraft = unitNode.GetChildNode("aircraft");
            if(aircraft != null)
            {
                _payedThisTurn = aircraft.GetAttribute("payed", false);
            }
        }

        public void SaveGameState(IGraphSerializer unitNode)
        {
            // Only a set flag is written; loading without an aircraft node leaves the flag as it
            // is.
            if(_payedThisTurn)
            {
                IGraphSerializer aircraft = unitNode.CreateChildNode("aircraft");
                aircraft.SetAttribute("payed", true);
            }
        }
    }
}
