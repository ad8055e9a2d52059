/*
 * Input mode for moving a carried unit out of its container onto the map. Start collects the hexes
 * the carried unit's movement module can reach from the container's hex, provided the container
 * module allows unloading, and highlights them. update then marks the hovered hex valid only if it
 * is in that set and draws the path to it. An interact mouse-up on a valid hex queues an
 * UnloadUnitOrder, and Stop clears the highlights.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Highlights;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.Utils;
using UnityEngine;

namespace GalsaNia.BW.Game.Core.Input {
    public class MoveOutUnitInputMode : BaseInputMode {
   
        private Unit _unitToUnload;
        private MobilityOverlay _targetFieldsHighlight;
        private Unit _containerUnit;
        /// <summary>
        /// Reflects only the hex under the mouse at the last update, and is the gate mouseUp checks
        /// before queuing an order.
        /// </summary>
        private bool _valid;

        private List<Hex> _reachableHexes;
        
	    public MoveOutUnitInputMode( Unit unitToUnload, Unit containerUnit, Map map ) : base( map ) {
    		_unitToUnload = unitToUnload;
            _containerUnit = containerUnit;
            _targetFieldsHighlight = new MobilityOverlay(map.Highlights);
            _valid = false;
        }

	    public override void Start( Hex mouseOverHex ) {
            Logger.Log( "MoveOutUnitInputMode.Start()", LogLevel.Log);

            Hex startingHex = _containerUnit.Placement.Position;

            MovementModule mm = _unitToUnload.Modules.FindFirst<MovementModule>();

            ContainerModule cm = _containerUnit.Modules.FindFirst<ContainerModule>();

            _reachableHexes = new List<Hex>();

            // When unloading isn't allowed the list stays empty, so nothing is highlighted and no
            // hovered hex can become valid.
            if (cm.CanUnload()) {
                foreach (Hex each in mm.FindReachableFields(_containerUnit.Placement.Position)) {
                    _reachableHexes.Add(each);
                }
                
            }
            else {
                Logger.Log("Cant unload!", LogLevel.Log);
            }

            if (!_reachableHexes.Any())
                Logger.Log("No reachable hexes!", LogLevel.Log);

            _targetFieldsHighlight.ShowRange(_reachableHexes, startingHex);
            
            base.Start( mouseOverHex );
	    }


	    protected override void update() {
		    base.update();
            if (mouseOverHex == null )
                return;
            _valid = false;
            if (_reachableHexes.Contains(mouseOverHex)) {
                _valid = true;
                var movementModule = _unitToUnload.Modules.FindFirst<MovementModule>();
                List<Hex> way = new List<Hex>(movementModule.FindPath(_containerUnit.Placement.Position, mouseOverHex));
                _targetFieldsHighlight.ShowPath(way, new Hex[] { _containerUnit.Placement.Position });
            } else {
                _targetFieldsHighlight.ShowPath(null, null);
            }

        }
        
	    public override void mouseUp( InputManager.MouseFunction button ) {
    		base.mouseUp(button);		

            // MouseFunction is tested as bit flags; a release without the INTERACT bit does
            // nothing here.
            if ((button & InputManager.MouseFunction.INTERACT) == 0)
                return;

            if (_valid && mouseOverHex != null) OrderDispatcher.Queue(new UnloadUnitOrder(_containerUnit, _unitToUnload, mouseOverHex));
	    }

	    public override void Stop() {
    		base.Stop();
            _targetFieldsHighlight.Clear(HighlightSet.Behavior.Instant);
	    }
    }
}
