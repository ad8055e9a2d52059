using System.Linq;
using GalsaNia.BW.Game.Core.Units;
using Pixelpracht.Geometry2D;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components
{
	/// <summary>
	/// This component automatically focuses the camera on the unit that just completed an action that can be seen by the active player.
	/// </summary>
	[AddComponentMenu("GalsaNia/Battleworlds/Activity Focus")]
	public class ActivityFocusComponent : GameComponent
	{
		#region Fields

		/// <summary>
		/// Reference to a manual camera movement component.
		/// </summary>
		protected ManualCamMovement _view = null;

		/// <summary>
		/// Reference to the unit manager used by the battleworlds component.
		/// </summary>
		protected UnitManagerComponent _unitMgr = null;

		/// <summary>
		/// If the camera should be focused on actions a unit does for the current perspective.
		/// </summary>
		public bool DoFocusCurrentPerspective = false;

		/// <summary>
		/// If the camera should be focused on actions a unit does for the current selected unit/party.
		/// </summary>
		public bool DoFocusCurrentSelected = false;

		/// <summary>
		/// Caches the last selected unit for performance and to only refocus on every unit once.
		/// </summary>
		private Unit _selectedUnit = null;

		/// <summary>
		/// The unit that is currently focused by this component.
		/// </summary>
		private Unit _focusUnit = null;

		#endregion

		#region Methods

		/// <summary>
		/// Initializes the component and some data required by it.
		/// </summary>
		/// <returns></returns>
		public override bool InitializeComponent()
		{
			_view = GameApp.Components.Find<ManualCamMovement>();
			_unitMgr = GameApp.Components.Find<UnitManagerComponent>();
			this.Game.Units.OnUnitSelected += OnUnitSelected;
			this.Game.Map.HexFocused += Map_HexFocused;

			if (!_view || !_unitMgr)
				return false;

			_unitMgr.UnitSetBusy += OnUnitSetBusy;

			return true;
		}

		/// <summary>
		/// Deinitializes the component and unregisters its event handlers.
		/// </summary>
		public override void DeinitializeComponent()
		{
			base.DeinitializeComponent();
			// Unsubscribing from the unit manager must happen before the field is set to null on
			// the next line.
			_unitMgr.UnitSetBusy -= OnUnitSetBusy;
			this._view = null;
			this._unitMgr = null;
			// The selection and hex handlers were subscribed even when initialization failed, so
			// they are removed here regardless.
			this.Game.Units.OnUnitSelected -= OnUnitSelected;
			this.Game.Map.HexFocused -= Map_HexFocused;
		}

		private void Map_HexFocused(object sender, Core.HexEventArgs e)
		{
			// Centering on a focused hex also works while the view is moving, unlike unit focus,
			// which waits until the camera stops.
			_view.CenterViewOn(_view.HexToWorld(e.Hex));
		}

		private void OnUnitSelected(object sender, Core.Units.UnitEventArgs.UnitEventArgs e)
		{
			// The selection is only cached here; it is compared against busy units to keep the
			// camera from following the selected unit.
			_selectedUnit = e.Unit;
		}

		private void OnUnitSetBusy(object sender, Core.Units.UnitEventArgs.UnitEventArgs e)
		{
			FocusUnit(e.Unit);
		}

		/// <summary>
		/// Focuses on the given unit if it lies outside the visible area.
		/// </summary>
		/// <param name="unit"></param>
		private void FocusUnit(Unit unit)
		{
			// is valid?
			if (unit == null)
			{
				// A null unit clears the focus, which lets UpdateComponent drop a unit that is no
				// longer busy and look for another one.
				_focusUnit = null;
				return;
			}

			// is moving/changing?
			if (_view.IsMoving)
				return;

			// has perspective?
			var persp = Game.Map.Visibility.CurrentLayer;
			if (persp == null)
				return;

			// update
			this._focusUnit = unit;
			// This check only guards the assignment above and cannot be reached with a null unit,
			// because null returned earlier.
			if (this._focusUnit == null)
				return;

			// find out if we can see the object
			int curPerspT = Game.Map.Visibility.CurrentPerspectiveTeam;

			// is only viewing
			var visRect = _view.GetVisibleArea();
			// Negative margins shrink the rectangle, 20% of the width and 15% of the height, so a
			// unit near the screen edge counts as outside and is recentred. For example, a 10 by 8
			// area is reduced by 2 and 1.2.
			visRect.ApplyMargin(
				-visRect.Width * 0.2,
				-visRect.Height * 0.15
				);

			// units of the current perspective are only focused if that is enabled
			var unitInPerspT = unit.Team == curPerspT;
			// Both flags default to false, so by default the camera follows neither the current
			// side's units nor the selected unit.
			if (DoFocusCurrentPerspective == false && unitInPerspT == true)
				return;

			// Only units seen without counting hidden ones can pull the camera, so hidden enemies
			// never reveal their position by moving the view.
			if (_unitMgr.IsVisible(unit, ignoreHidden:false) == false)
				return;

			// if focus current selected unit only that unit is allowed to focus on
			if (DoFocusCurrentSelected == false && unit == _selectedUnit)
				return;

			// get the field that the unit is on
			var unitField = _focusUnit.Placement.Position;

			// focus unit if it lies outside the visible area
			if (visRect.Contains(unitField.X, unitField.Y) == false)
				_view.CenterViewOn(_view.HexToWorld(unitField));
		}

		/// <summary>
		/// Updates the component.
		/// </summary>
		/// <param name="deltaTime"></param>
		public override void UpdateComponent(float deltaTime)
		{
			// is moving/changing?
			if (_view.IsMoving)
				return;

			// is anyone busy?
			if (!_unitMgr.HasBusyUnits())
				return;

			// is current focus still busy?
			if (_unitMgr.BusyUnits.Where(ctrl => ctrl.GetUnit() == this._focusUnit).Any())
				FocusUnit(this._focusUnit);
			else
			{
				// find a unit that the user might have been interested in, ignoring the current unit that might be the focus
				var busyUnit = GetFocusWorthyUnit();

				// focus the unit if found, equates to "switching focus"
				FocusUnit(busyUnit);
			}
		}

		/// <summary>
		/// Finds and returns a unit to focus on, if any.
		/// </summary>
		/// <returns></returns>
		private Unit GetFocusWorthyUnit()
		{
			// has perspective?
			var persp = Game.Map.Visibility.CurrentLayer;
			if (persp == null)
				return null;

			// find out if we can see the object
			int curPerspT = Game.Map.Visibility.CurrentPerspectiveTeam;

			// is only viewing
			var visRect = _view.GetVisibleArea();
			// This margin must match the one in FocusUnit, or a unit could be chosen here and then
			// not recentred there.
			visRect.ApplyMargin(
				-visRect.Width * 0.2,
				-visRect.Height * 0.15
				);

			// iterate all busy units
			foreach (UnitController ctrl in this._unitMgr.BusyUnits)
			{
				// units of the current perspective are only focused if that is enabled
				var unitInPerspT = ctrl.GetUnit().Team == curPerspT;
				// The filters repeat those in FocusUnit, so a unit returned here passes them and
				// actually moves the view.
				if (DoFocusCurrentPerspective == false && unitInPerspT == true)
					continue;

				// if focus current selected unit only that unit is allowed to focus on
				if (DoFocusCurrentSelected == false && ctrl.GetUnit() == _selectedUnit)
					continue;

				// if not visible ignore
				if (!ctrl.IsVisible)
					continue;

				// get the field that the unit is on
				var unitField = ctrl.GetUnit().Placement.Position;

				// return the unit if it lies outside the visible area
				if (visRect.Contains(unitField.X, unitField.Y) == false)
					return ctrl.GetUnit();
			}

			// Null means no busy unit is worth a camera move; FocusUnit then clears the current
			// focus.
			return null;
		}

		#endregion
	}
}
