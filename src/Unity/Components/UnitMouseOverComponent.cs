/*
 * Keeps the controller of the unit last highlighted in the game's unit manager, looked up through
 * the UnitManagerComponent.
 */
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.UnitEventArgs;
using GalsaNia.BW.Game.Unity.Components;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components
{
    [AddComponentMenu("GalsaNia/Battleworlds/UnitMouseOverComponent")]
    public class UnitMouseOverComponent : GameComponent
    {
        private UnitController _highlightedUnit;

        public UnitManagerComponent UnitManager { get; private set; }

        /// <summary>
        /// Returns false while no UnitManagerComponent can be found, before it subscribes to
        /// highlight events.
        /// </summary>
        public override bool InitializeComponent()
        {
            this.UnitManager = GameApp.Components.Find<UnitManagerComponent>();
            if (!this.UnitManager)
            {
                return false;
            }
            this.Game.Units.OnUnitHighlighted += this.OnUnitHighlighted;
            return true;
        }

        /// <summary>
        /// Unsubscribes the handler that InitializeComponent added.
        /// </summary>
        public override void DeinitializeComponent()
        {
            base.DeinitializeComponent();
            this.Game.Units.OnUnitHighlighted -= this.OnUnitHighlighted;
        }

        void OnUnitHighlighted(object sender, UnitEventArgs e)
        {
            this._highlightedUnit = this.UnitManager.GetUnitControllerByUnit(e.Unit);

        }

        public override void UpdateComponent(float dt)
        {

        }

    }
}
