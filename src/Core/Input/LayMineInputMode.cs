/*
 * Input mode for choosing where a mine layer drops a mine. Start highlights the free hexes its
 * module allows, and update tracks whether the hovered hex is one of them. An interact click then
 * queues the lay-mine order.
 */
using System.Collections.Generic;

using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.Highlights;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Core.Input
{
	public class LayMineInputMode : BaseInputMode
	{
		Unit _mineLayer;
		bool _valid;

		List<Hex> _reachableHexes;
		Overlay _overlay;

		public LayMineInputMode(Unit mineLayerUnit, Map map)
			: base(map)
		{
			_mineLayer = mineLayerUnit;
			_valid = false;

			_overlay = new Overlay(map.Highlights);
		}

		public override void Start(Hex mouseOverHex)
		{
			MineLayerModule module =
				_mineLayer.Modules.FindFirst<MineLayerModule>();

			// Computed once per Start. A hex is kept only if no unit stands on it and the module
			// accepts it, and later unit moves are not reflected.
			_reachableHexes = new List<Hex>();
			foreach (Hex field in module.DeployHexes)
				if (map.Units[field] == null && module.CanLayMineAt(map, field))
					_reachableHexes.Add(field);

			_overlay.Add(_reachableHexes, HighlightType.ACCESSABLE,
				_mineLayer.Placement.Position);

			base.Start(mouseOverHex);
		}

		protected override void update()
		{
			base.update();

			// Leaving the map keeps the last _valid; mouseUp acts only with a hex under the mouse.
			if (mouseOverHex == null)
				return;

			// Reset for each hovered hex so that a previous valid hex does not carry over.
			_valid = false;
			if (_reachableHexes.Contains(mouseOverHex))
			{
				_valid = true;
			}
		}

		public override void mouseUp(InputManager.MouseFunction button)
		{
			base.mouseUp(button);

			// Only clicks whose button flags include the interact bit go on.
			if ((button & InputManager.MouseFunction.INTERACT) == 0)
				return;

			Logger.Log("LayMineInputMode:mouseup valid? " + _valid + " mo: " +
				(mouseOverHex != null ? mouseOverHex.ToString() : "null"),
				LogLevel.Log);

			if (_valid && mouseOverHex != null)
				OrderDispatcher.Queue(new LayMineOrder(_mineLayer, mouseOverHex));
		}

		public override void Stop()
		{
			base.Stop();
			_overlay.Clear(HighlightSet.Behavior.Instant);
		}
	}
}
