/*
 * Start computes the unit's reachable fields once and shows them with its threats. That set is
 * shared by update, which previews a path on every hover, and by mouseUp, which turns a tap into
 * an order. It is not refreshed while the mode runs, so Start must come before hovering and
 * tapping. Stop removes both overlays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Highlights;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Modules;

namespace GalsaNia.BW.Game.Core.Input.Touch
{
    /// <summary>
    /// Input mode for the current human player's own selected unit: it shows the fields the unit
    /// reaches and the threats against it; a tap on a reachable field moves the unit there along
    /// the path, a tap on a unit it can interact with (a hostile unit in range) attacks it, and any
    /// other tap selects that hex.
    /// </summary>
    public class MoveUnitInputMode : BaseInputMode
    {
        private readonly Unit _unit;
        private readonly UnitManager _units;
        private readonly MobilityOverlay _mobilityHighlight;
        private readonly ThreatOverlay _threatHighlight;
        /// <summary>
        /// Empty until Start, so before it nothing counts as reachable and no move is offered.
        /// </summary>
        private HashSet<Hex> _reachableHexes = new HashSet<Hex>();

        public MoveUnitInputMode(Units.Unit unit, GalsaNia.BW.Game.Core.Units.UnitManager units, Map map) : base(map)
        {
            _unit = unit;
            _units = units;
            _mobilityHighlight = new MobilityOverlay(map.Highlights);
            _threatHighlight = new ThreatOverlay(map.Highlights);
        }

        public override void Start(Hex mouseOverHex)
        {
            MovementModule movement = _unit.Modules.FindFirst<MovementModule>();
            // A unit without a MovementModule, or one that cannot move, gets an empty set. That
            // disables both the path preview and move orders.
            _reachableHexes = movement != null && movement.CanMove() ? movement.FindReachableFields() : new HashSet<Hex>();
            _mobilityHighlight.ShowRange(_reachableHexes, _unit.Placement.Position);
            // Threats are found for the unit's current field only.
            _threatHighlight.ShowThreats(_units.FindThreats(_unit, _unit.Placement.Position));
            // base.Start calls setMouseOverHex and then update, so it must come after
            // _reachableHexes is set for the first hover preview to appear.
            base.Start(mouseOverHex);
        }

        protected override void update()
        {
            base.update();
            // A field holding a unit is never a move target. FindFirst cannot be null here,
            // because the set is only non-empty when a MovementModule was found in Start.
            if (mouseOverHex != null && mouseOverUnit == null && _reachableHexes.Contains(mouseOverHex))
            {
                var path = _unit.Modules.FindFirst<MovementModule>().FindPath(mouseOverHex).ToList();
                _mobilityHighlight.ShowPath(path, new[] { _unit.Placement.Position });
            }
            else
            {
                // Passing null clears any earlier path preview.
                _mobilityHighlight.ShowPath(null, null);
            }
        }

        public override void mouseUp(InputManager.MouseFunction button)
        {
            // Unlike the base mode, any button other than NONE acts, not only SELECT.
            if (mouseOverHex == null || button == InputManager.MouseFunction.NONE)
                return;
            // An open popup menu is closed first, and the tap is then handled as usual.
            if (Manager.PopupMenuOpen)
                Manager.ClosePopupMenu();

            // A tap on the unit itself skips both branches and selects its hex. So does a tap on
            // another unit that cannot be interacted with.
            if (mouseOverUnit != null && mouseOverUnit != _unit)
            {
                InteractModule interact = _unit.Modules.FindFirst<InteractModule>();
                if (interact != null && interact.CanInteractWith(mouseOverUnit).Possible)
                {
                    OrderDispatcher.Queue(new UnitInteractOrder(_unit, mouseOverUnit));
                    return;
                }
            }
            else if (mouseOverUnit == null && _reachableHexes.Contains(mouseOverHex))
            {
                // The path is found again at tap time rather than taken from the hover preview.
                var path = _unit.Modules.FindFirst<MovementModule>().FindPath(mouseOverHex).ToList();
                OrderDispatcher.Queue(new MoveOrder(_unit, path));
                return;
            }
            // Every tap that queued no order ends here.
            map.SelectHex(mouseOverHex);
        }

        public override void Stop()
        {
            base.Stop();
            // Instant clearing removes the overlays at once, so they do not linger after the mode
            // ends.
            _mobilityHighlight.Clear(HighlightSet.Behavior.Instant);
            _threatHighlight.Clear(HighlightSet.Behavior.Instant);
        }
    }
}
