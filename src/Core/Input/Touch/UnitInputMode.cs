using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Highlights;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Unity.Terrain;


namespace GalsaNia.BW.Game.Core.Input.Touch
{
	/// <summary>
	/// Input mode for a selected unit: it highlights the unit, the threats against its position and
	/// its own attack range.
	/// </summary>
	public class UnitInputMode : BaseInputMode
	{

		private Unit unit;
		/// <summary>
		/// The unit manager.
		/// </summary>
		private UnitManager unitManager;

		/// <summary>
		/// The threat highlight.
		/// </summary>
		private ThreatOverlay threatHighlight;
		
		/// <summary>
		/// The selected unit highlight.
		/// </summary>
		private Overlay selectedUnitHighlight;

		private AttackRangeOverlay _attackRangeHighlightSelf;



		/// <summary>
		/// Initializes a new instance of the <see cref="GalsaNia.BW.Game.Core.Input.Touch.UnitInputMode"/> class.
		/// </summary>
		/// <param name="map">The map.</param>
		/// <param name="unit">The unit.</param>
		/// <param name="unitManager">The unit manager.</param>
		public UnitInputMode (Unit unit, UnitManager unitManager, Map map) : base(map)
		{
			this.unit = unit;
			this.unitManager = unitManager;

			this.threatHighlight = new ThreatOverlay(map.Highlights);
			this.selectedUnitHighlight = new Overlay(map.Highlights);
			_attackRangeHighlightSelf = new AttackRangeOverlay(map.Highlights, null);
		}

		public override void Start (Hex mouseOverHex)
		{
			// Shows the unit's attack range even when no hex is under the pointer; only threats
			// and the selection marker depend on a hovered hex.
			_attackRangeHighlightSelf.ShowAttackRange(unit); 
			this.setMouseOverHex (mouseOverHex);
			if (mouseOverHex!=null) {
				// if we don't do this, it got some problems in mouseUp-Event
				List<Unit> threats = unitManager.FindThreats ( unit, unit.Placement.Position );
				this.threatHighlight.ShowThreats (threats);
				selectedUnitHighlight.Clear (HighlightSet.Behavior.Instant);
				selectedUnitHighlight.Add (unit.Placement.Position, HighlightType.NEUTRAL);
			}
		}

		/// <summary>
		/// All three overlays are cleared instantly, so nothing from this unit stays on the map
		/// after the mode ends.
		/// </summary>
		public override void Stop ()
		{
			base.Stop();
			this.threatHighlight.Clear ( HighlightSet.Behavior.Instant );
			this.selectedUnitHighlight.Clear (HighlightSet.Behavior.Instant );
			_attackRangeHighlightSelf.Clear(HighlightSet.Behavior.Instant);
		}

		/// <summary>
		/// Releasing on the selected unit toggles the info menu; releasing anywhere else selects
		/// that hex and leaves this mode.
		/// </summary>
		public override void mouseUp (InputManager.MouseFunction button)
		{
			if (mouseOverUnit == unit) { // selected the unit as target
				if ( Manager.PopupMenuOpen ) {
					Manager.ClosePopupMenu ();
				} else {
					// The info menu opens only while a local human player has the turn, so remote
					// or computer turns never show it.
					if ( GameApplication.Instance.Game.Processor.CurrentPlayer.PlayerType == PlayerType.LocalHuman ) {
						List<PopupMenuElement> elements = UnitInfoElements(null);
						Manager.OpenPopupMenu ( HexGrid.HexToWorldPos (mouseOverHex, 1f), elements );
					}
				}

			} else { // selected an other hex as target
				// The hex is selected and the popup closed before the mode stops, so the new
				// selection is already in place when this mode ends.
				map.SelectHex (mouseOverHex); // maybe someone wants to know that we left?
				Manager.ClosePopupMenu ();
				if ( Manager != null ) Manager.StopInputMode ( this );
			}
		}
	}
}
