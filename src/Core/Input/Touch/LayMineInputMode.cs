/*
 * Lets the player pick a hex for a mine-laying unit. On start it highlights each deploy hex that
 * is empty and accepted by the unit's MineLayerModule. It then tracks whether the hovered hex is
 * in that set and asks for a second tap before queuing a LayMineOrder. Stop clears both overlays.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Input;
using GalsaNia.BW.Game.Core.Orders;
using Pixelpracht.Drawing;
using GalsaNia.BW.Game.Core.Highlights;
using GalsaNia.BW.Game.Core.Utils;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.Units;

namespace GalsaNia.BW.Game.Core.Input.Touch
{
    public class LayMineInputMode : BaseInputMode
    {
        private Unit _mineLayer;
        private bool _valid;
        private List<Hex> _reachableHexes;
        private Overlay _overlay;
        private Overlay _targetFieldHighlight;

        public LayMineInputMode(Unit mineLayerUnit, Map map)
            : base(map)
        {
            _mineLayer = mineLayerUnit;
            _valid = false;

            _overlay = new Overlay(map.Highlights);
            _targetFieldHighlight = new Overlay(map.Highlights);
        }
        public override void Start(Hex mouseOverHex)
        {
            MineLayerModule module = _mineLayer.Modules.FindFirst<MineLayerModule>();
            _reachableHexes = new List<Hex>();

            foreach (Hex hex in module.DeployHexes)
                if (map.Units[hex] == null && module.CanLayMineAt(map, hex))
                    _reachableHexes.Add(hex);
            _overlay.Add(_reachableHexes, HighlightType.ACCESSABLE, _mineLayer.Placement.Position);
            
            base.Start(mouseOverHex);
        }
        protected override void update()
        {
            base.update();
            if (mouseOverHex == null)
                return;

            // Only recomputed while a hex is hovered; with no hex the previous value stays, which
            // mouseUp guards against by also checking for null.
            _valid = false;
            if (_reachableHexes.Contains(mouseOverHex))
            {
                _valid = true;
            }
        }

        public override void mouseUp(InputManager.MouseFunction button)
        {
			if ((button & InputManager.MouseFunction.INTERACT) == 0)
                return;
            Logger.Log("LayMineInputMode:mouseup valid? " + _valid + " mo: " + (mouseOverHex==null?"null":mouseOverHex.ToString()), LogLevel.Log);
            // The first tap on a valid hex makes it the pending target, and a second tap on the
            // same hex issues the order. E.g. tap A, tap B, tap B lays the mine at B, because
            // tapping B replaces A as pending.
            if (_valid && mouseOverHex != null)
            {
                if (lastHex != mouseOverHex)
                {
                    lastHex = mouseOverHex;
                    _targetFieldHighlight.Clear(HighlightSet.Behavior.Instant);
                    _targetFieldHighlight.Add(mouseOverHex, HighlightType.NEUTRAL);
                }
                else
                {
                    OrderDispatcher.Queue(new LayMineOrder(_mineLayer, mouseOverHex));
                    _targetFieldHighlight.Clear(HighlightSet.Behavior.Instant);
                    map.SelectHex(mouseOverHex);
                    lastHex = null;
                }

                // After a confirmed order lastHex is null, so the target selection is cleared.
                Manager.SelectTarget(lastHex);
            }
            else
            {
                // A tap outside the reachable set cancels any pending target and selects the
                // tapped hex instead.
                map.SelectHex(mouseOverHex);
                lastHex = null;
                _targetFieldHighlight.Clear(HighlightSet.Behavior.Instant);
            }
        }

        public override void Stop()
        {
            base.Stop();
            _overlay.Clear(HighlightSet.Behavior.Instant);
            _targetFieldHighlight.Clear(HighlightSet.Behavior.Instant);
        }
    }
}
