/*
 * Touch mode for placing a unit that leaves its container unit. Start gathers the hexes the
 * unloaded unit can reach from the container's hex and highlights them. Every update, a path is
 * previewed to the hovered hex when it is reachable. A tap on a reachable hex must be repeated on
 * the same hex before an UnloadUnitOrder is queued; any other tap just selects the hex. Stop
 * clears the highlights.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Orders;
using System.Linq;
using Geometry2D;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.Highlights;

namespace GalsaNia.BW.Game.Core.Input.Touch
{
	public class MoveOutUnitInputMode : BaseInputMode
	{
		private Unit _unitToUnload;
		private MobilityOverlay _targetFieldsHighlight;
		private Unit _containerUnit;
		/// <summary>
		/// Set by update when the hovered hex is in _reachableHexes; mouseUp relies on it to accept
		/// a tap.
		/// </summary>
		private bool _valid;
		private List<Hex> _reachableHexes;

		public MoveOutUnitInputMode(Unit unitToUnload, Unit containerUnit, Map map) : base(map)
		{
			_unitToUnload = unitToUnload;
			_containerUnit = containerUnit;
			_targetFieldsHighlight = new MobilityOverlay(map.Highlights);
			_valid = false;
		}

		public override void Start (Hex mouseOverHex)
		{
			Debug.Log("MoveOutUnitInputMode.Start()");
			Hex containerPosition = _containerUnit.Placement.Position;
			MovementModule movement = _unitToUnload.Modules.FindFirst<MovementModule>();
			ContainerModule container = _containerUnit.Modules.FindFirst<ContainerModule>();
			_reachableHexes = new List<Hex>();
			// If the container cannot unload, the list stays empty, so no hex will ever be valid
			// in this mode.
			if (container.CanUnload())
			{
				foreach (Hex hex in movement.FindReachableFields (_containerUnit.Placement.Position))
				{
					_reachableHexes.Add(hex);
				}
			}
			else
				Debug.Log("Cant unload!");

			if (!_reachableHexes.Any()) Debug.Log("No reachable hexes!");
			_targetFieldsHighlight.ShowRange(_reachableHexes, containerPosition);
			base.Start(mouseOverHex); 
		}
		
		protected override void update ()
		{
			base.update ();
			// With no hovered hex, both _valid and the shown path keep their previous values;
			// mouseUp guards against this with its own null check.
			if (mouseOverHex == null) return;
			
			_valid = false;

			if (_reachableHexes.Contains(mouseOverHex))
			{
				_valid = true;
				MovementModule movement = _unitToUnload.Modules.FindFirst<MovementModule>();
				// The path starts at the container's hex, which is also passed to ShowPath as the
				// path's origin.
				List<Hex> path = new List<Hex>(movement.FindPath(_containerUnit.Placement.Position, mouseOverHex));
				_targetFieldsHighlight.ShowPath(path, new Hex[1] {_containerUnit.Placement.Position});
			}
			else
			{
				_targetFieldsHighlight.ShowPath (null, null);
			}
		}

		public override void mouseUp(InputManager.MouseFunction button) 
		{
			// Only taps carrying the INTERACT flag are handled; other buttons are ignored.
			if ((button & InputManager.MouseFunction.INTERACT) == 0) return;

			if (Manager.PopupMenuOpen)
			{
				Manager.ClosePopupMenu();
			}

			if (_valid && mouseOverHex != null)
			{
				// First tap on a valid hex only records it; a second tap on the same hex confirms
				// it. For example, tapping A then B records B, and only a further tap on B queues
				// the order.
				if (lastHex != mouseOverHex)
				{
					lastHex = mouseOverHex;
					return;
				}
				OrderDispatcher.Queue(new UnloadUnitOrder(_containerUnit, _unitToUnload, mouseOverHex));
				// Reset so the next confirmation needs two fresh taps.
				lastHex = null;
			}
			else
			{
				map.SelectHex(mouseOverHex);
				lastHex = null;
			}
		}

		public override void Stop ()
		{
			base.Stop ();
			_targetFieldsHighlight.Clear(HighlightSet.Behavior.Instant);
		}
	}
}
