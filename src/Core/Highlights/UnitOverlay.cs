/*
 * Draws map highlights for units. UnitOverlay groups visible units, plus flagged map objects, into
 * one highlight set per team, colored with the manager's team color, and then adds each set.
 * AttackRangeOverlay shows weapon ranges. It can merge the ranges of many units per team, or show
 * ranges around one unit or around chosen reference positions as active sets that the next call
 * removes. Both filter by the current visibility layer and skip units hidden from the layer's
 * team.
 */
using Pixelpracht.Drawing;
using GalsaNia.BW.Game.Unity.Components;
using GalsaNia.BW.Game.Core.Units;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.MapObjects;
using System.Linq;
using GalsaNia.BW.Game.Core.Layers;

namespace GalsaNia.BW.Game.Core.Highlights
{
    public class UnitOverlay : Overlay
    {
        /// <summary>
        /// Keyed by team id; map objects are filed under team 0. The sets are rebuilt on every
        /// ShowUnitHighlights call, which clears them first.
        /// </summary>
        private Dictionary<int,HighlightSet> teamHighlightSets;

        private readonly VisibilityLayerCollection visibilityLayers;

        public UnitOverlay(HighlightManager manager, VisibilityLayerCollection visibilityLayers) : base(manager)
        {
            teamHighlightSets = new Dictionary<int, HighlightSet>();
            this.visibilityLayers = visibilityLayers;
        }

		public void HighlightUnits()
		{
		}

		/// <summary>
		/// Drops the cached team sets before the base clear, so the next call builds fresh sets
		/// with current colors.
		/// </summary>
		public override void Clear(HighlightSet.Behavior style = HighlightSet.Behavior.Instant)
		{
			teamHighlightSets.Clear();
			base.Clear(style);
		}
        
		internal void ShowUnitHighlights(IEnumerable<Unit> units, IEnumerable<MapObject> mapObjects, UnitManagerComponent manager, bool showOnlyAirborne)
		{
			// Clearing first keeps entries from an earlier call from piling up in the cached team
			// sets.
			Clear();
            var visibilityLayer = visibilityLayers.CurrentLayer;

            // collect map objects
            if (!showOnlyAirborne)
            {
		        // Map objects are only collected when not in airborne-only mode. They must be
		        // flagged by their template and stand on a visible hex.
		        foreach (MapObject mapObject in mapObjects)
		        {
                    if (!mapObject.Template.ShouldBeHighlighted)
                        continue;
                    Hex pos = mapObject.Position;
                    if (!visibilityLayer[pos].Visible)
                        continue;
                    HighlightSet.Entry mapObjEntry = new HighlightSet.Entry(
                        HighlightType.MAPOBJECT, pos, SegmentDirection.North, null);
                    HighlightSet mapObjectHighlightSet = GetHighlightSetOfTeam(0, manager);
                    mapObjectHighlightSet.Entries.Add(mapObjEntry);
		        }
            }
			// collect units
			foreach (Unit unit in units)
			{
                // A unit is skipped if it is off the map, hidden for the viewing team, on a
                // non-visible hex, or not tagged "flying" while only airborne units are shown.
                if (!unit.Placement.IsOnMap)
                    continue;
                if (unit.IsHiddenFor(visibilityLayer.Team))
                    continue;
                var isFlying = unit.Tags.Contains("flying");
                Hex pos = unit.Placement.Position;
                if (!visibilityLayer[pos].Visible)
                    continue;
                if (showOnlyAirborne && !isFlying)
                    continue;
				HighlightSet.Entry entry = new HighlightSet.Entry(HighlightType.NEUTRAL, pos, SegmentDirection.North, null);
                // Only flying units get an icon, named after the unit; other units get plain
                // neutral markers.
                if(isFlying)
                    entry.IconName = unit.Name;
				HighlightSet highlightSet = GetHighlightSetOfTeam(unit, manager);
                highlightSet.Entries.Add(entry);
			}
            // Adding

            foreach (int teamId in teamHighlightSets.Keys)
            {
                // Each team's entries are added as one group in that team's color. Hex.ORIGIN is
                // passed as the reference while each entry keeps its own position.
                Add(teamHighlightSets[teamId].Entries, HighlightType.NEUTRAL, Hex.ORIGIN, teamHighlightSets[teamId].color);
            }
		}
        private HighlightSet GetHighlightSetOfTeam(Unit unit, UnitManagerComponent manager) {
            int teamId = unit.GetTeam();
            return GetHighlightSetOfTeam(teamId, manager);
        }

        /// <summary>
        /// Creates a team's set on first request and caches it, so all units of one team share one
        /// set and one color.
        /// </summary>
        private HighlightSet GetHighlightSetOfTeam(int teamId, UnitManagerComponent manager)
        {
            if (teamHighlightSets.ContainsKey(teamId))
            {
                return teamHighlightSets[teamId];
            }
            else
            {
                HighlightSet highlightSet = new HighlightSet(Hex.ORIGIN, HighlightType.NEUTRAL);
                highlightSet.Entries.Clear();
                highlightSet.color = Manager.GetUnitColor(teamId);
                teamHighlightSets[teamId] = highlightSet;
                return highlightSet;
            }
        }
    }
	public class AttackRangeOverlay : Overlay
	{
		/// <summary>
		/// Holds the sets added by the ShowAttackRange overloads; RemoveActive makes them vanish
		/// and empties the list.
		/// </summary>
		private List<HighlightSet> _activeAttackRanges;

		private readonly VisibilityLayerCollection _visibilityLayers;

		public AttackRangeOverlay(HighlightManager manager,  VisibilityLayerCollection visibilityLayers = null)
			: base(manager)
		{
			_visibilityLayers = visibilityLayers;
			_activeAttackRanges = new List<HighlightSet>();
		}

		public override void Clear(HighlightSet.Behavior style = HighlightSet.Behavior.Instant)
		{
			base.Clear(style);
			_activeAttackRanges.Clear();
		}

		/// <summary>
		/// Merges the range fields of every visible unit into one highlight per team. These sets
		/// are not stored in _activeAttackRanges, so RemoveActive leaves them in place and only
		/// Clear removes them.
		/// </summary>
		public void ShowAttackRanges(IEnumerable<Unit> units)
		{
			RemoveActive();
			Dictionary<int, IEnumerable<Hex>> attacksByTeam = new Dictionary<int, IEnumerable<Hex>>();

			var currentVisibilityLayer = _visibilityLayers.CurrentLayer;

			foreach (Unit unit in units)
			{
                if (!unit.Placement.IsOnMap)
                    continue;
				Hex pos = unit.Placement.Position;
				if (!currentVisibilityLayer[pos].Visible)
					continue;
				if (unit.IsHiddenFor(currentVisibilityLayer.Team))
					continue;
                var team = unit.GetTeam();

				if (attacksByTeam.ContainsKey(team))
				{
					// Concat is lazy: the ranges are only enumerated when Add consumes them. A hex
					// covered by two units of the same team appears twice in the sequence.
					attacksByTeam[team] = attacksByTeam[team].Concat(GetFieldsInRange(unit, unit.Placement.Position));
				}
				else
				{
					attacksByTeam[team] = GetFieldsInRange(unit, unit.Placement.Position);
				}
			}

			foreach (int key in attacksByTeam.Keys)
			{
				Color highlightColor = Manager.GetUnitColor(key);
				Add(attacksByTeam[key], HighlightType.ATTACK_RANGE_INSTANT, Hex.ORIGIN, highlightColor);
			}
		}

		public void ShowAttackRange(Unit unit)
		{
			RemoveActive();
			// A null unit only removes the active ranges and draws nothing.
			if (unit != null)
			_activeAttackRanges.Add(Add(GetFieldsInRange(unit, unit.Placement.Position), HighlightType.ATTACK_RANGE,
				unit.Placement.Position, Manager.GetUnitColor(unit.GetTeam())));
		}

		private void RemoveActive()
		{
			foreach (HighlightSet attackRange in _activeAttackRanges)
			{
				Remove(attackRange, HighlightSet.Behavior.Vanish);
			}
			_activeAttackRanges.Clear();
		}

		public void ShowAttackRange(IEnumerable<Unit> units, IEnumerable<Hex> referencePositions)
		{
			RemoveActive();
			// Units and reference positions are paired in order: with units [A, B] and positions
			// [p, q], A's range is drawn around p and B's around q.
			using (IEnumerator<Hex> refPosEnumerator = referencePositions.GetEnumerator())
			{
				foreach (Unit unit in units)
				{
					refPosEnumerator.MoveNext();
					_activeAttackRanges.Add(Add(GetFieldsInRange(unit, refPosEnumerator.Current), HighlightType.ATTACK_RANGE,
						refPosEnumerator.Current, Manager.GetUnitColor(unit.GetTeam())));
				}
			}
		}

		/// <summary>
		/// Lazy iterator that takes the first active weapon of any interaction type and translates
		/// its relative range shape to the reference hex. A unit without such a weapon yields no
		/// fields.
		/// </summary>
		private IEnumerable<Hex> GetFieldsInRange(Unit unit, Hex referencePos)
		{
			var interactModule = unit.Modules.FindFirst<InteractModule>();
			var weapon = interactModule.Tools.GetActiveToolOfType<Units.Weapons.Weapon>(Units.Weapons.Tool.InteractionType.ANY).FirstOrDefault();
			if (weapon != null)
			{
				var range = weapon.GetRange(unit);
				foreach (Hex field in range.RelativeTo(referencePos))
				{
                    yield return field;
				}

			}
		}
	}
}
