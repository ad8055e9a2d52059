/*
 * Shows a unit's reachable hexes and its planned movement path as two highlight sets, replacing
 * each when new data arrives. ShowRange caches the reachable hexes so that an unchanged range
 * leaves the current set in place, and Clear resets both sets and the cache before the base clear
 * runs.
 */
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.HexMap;
using System.Linq;
using System;

namespace GalsaNia.BW.Game.Core.Highlights
{
	public class MobilityOverlay : Overlay
	{
		#region Fields

		HighlightSet _accessible = null;
		HighlightSet _path = null;

		readonly HashSet<Hex> _accessibleFields = new HashSet<Hex>();

		#endregion

		#region Constructor

		public MobilityOverlay(HighlightManager manager) : base(manager) { }

		#endregion

		public override void Clear(HighlightSet.Behavior style = HighlightSet.Behavior.Instant)
		{
			_accessible = null;
			_path = null;
			_accessibleFields.Clear();
			base.Clear(style);
		}

		public void ShowPath(IList<Hex> pathingResult, IList<Hex> origins)
		{
			if (_path != null) Remove(_path, HighlightSet.Behavior.Vanish);
			if (pathingResult != null && pathingResult.Count > 0)
			{
				// With one origin O and path A, B the list is O, A, B: O and A get direction
				// entries pointing at the next hex, and B, the last, gets a mouse-over entry.
				var movementPath = origins.Concat(pathingResult).ToList();
				var directionTreshold = movementPath.Count - 1;
				List<HighlightSet.Entry> entries = new List<HighlightSet.Entry> ();
				// Skips leading origins; with 2 origins and 3 path hexes it starts at index 1, so
				// only the last origin gets an arrow.
				int firstIndex = Math.Max (origins.Count - 1, 0);
				for (int i = firstIndex; i < movementPath.Count; i++) {
					if (i < directionTreshold) {
						var dir = movementPath [i].GetDirection (movementPath [i + 1]);
						entries.Add (new HighlightSet.Entry (HighlightType.MOVEDIRECTION, movementPath [i], dir));
					} else {
						entries.Add (new HighlightSet.Entry (HighlightType.ACCESSABLE_MOUSE_OVER, movementPath [i]));
					}
				}
				// The set's origin is the first origin, or the first path hex when origins is
				// empty.
				_path = Add (entries, HighlightType.MOVEDIRECTION, movementPath [0]);
			}
			else _path = null;
		}
		
		public void ShowRange(IEnumerable<Hex> reachable, Hex sourcePos)
		{
			// Returning on an equal set keeps the shown highlight from being removed and re-added
			// on every call with the same range; a null range always clears it.
			if (reachable != null && _accessibleFields.SetEquals(reachable)) return;
			_accessibleFields.Clear();
			if (reachable != null) _accessibleFields.UnionWith(reachable);

			if (_accessible != null) Remove(_accessible, HighlightSet.Behavior.Shrink);
			if (reachable != null) _accessible = Add(reachable, HighlightType.ACCESSABLE, sourcePos);
			else _accessible = null;
		}
	}
}
