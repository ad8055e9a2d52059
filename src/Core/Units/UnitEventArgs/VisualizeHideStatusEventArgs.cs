/*
 * Event arguments that pair a unit with a boolean state for visualising its hide status.
 */
namespace GalsaNia.BW.Game.Core.Units.UnitEventArgs {
	public class VisualizeHideStatusEventArgs : UnitOrderVisualisationEventArgs {
		public bool state;

		public VisualizeHideStatusEventArgs(Unit unit, bool state) : base(unit){
			this.state = state;
		}
	}
}
