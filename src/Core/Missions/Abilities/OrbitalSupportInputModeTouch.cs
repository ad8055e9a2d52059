using System;
using System.Collections.Generic;

using Geom = Geometry2D;
using System.Linq;
using GalsaNia.BW.Game.Core.Highlights;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Utils;
using GalsaNia.BW.Game.Core.Input;
using GalsaNia.BW.Game.Core.Game;

namespace GalsaNia.BW.Game.Core.Missions.Abilities
{
	/// <summary>
	/// Touch input for placing the orbital drop squad: the first tap on a hex only selects it, a
	/// second tap on the same hex calls the drop in.
	/// </summary>
	public class OrbitalSupportInputModeTouch : InputMode
	{
		protected int _team;

		protected Map _map;
		protected UnitManager _units;
		protected PlayerAbilities _abilities;

		protected Hex _mouseOverHex;
		protected Hex lastHex = null;

		protected Overlay _legalDropPositionsHighlight;
		protected Overlay _targetFieldsHighlight;

		/// <summary>
		/// One unit is created per template name, in this order, and the earlier units get the
		/// closer landing hexes.
		/// </summary>
		List<String> _dropSquadTemplateNames = new List<String>()
		{
			"buggy",
			"infantrybot",
			"jeep",
			"lighttank",
		};

		List<Unit> _dropSquad = new List<Unit>();
		Dictionary<Unit, Hex> _dropPositions = new Dictionary<Unit, Hex>();
		HashSet<Hex> _legalDropPositions = new HashSet<Hex>();

		public OrbitalSupportInputModeTouch(GameInstance game, int team)
		{
			_map = game.Map;
			_units = game.Units;
			_abilities = game.Abilities;
			_team = team;
			_legalDropPositionsHighlight =  new MobilityOverlay(_map.Highlights);
			_targetFieldsHighlight = new MobilityOverlay(_map.Highlights);
		}

		public override void mouseUp(InputManager.MouseFunction button)
		{
			if(Manager.PopupMenuOpen)
			{
				Manager.ClosePopupMenu();
			}
			// A tap on a new hex only moves the selection, so a drop needs two taps on the same
			// hex.
			if(lastHex != _mouseOverHex)
			{
				lastHex = _mouseOverHex;
			}
			else
			{
				if (_mouseOverHex != null)
				{
					if(button != InputManager.MouseFunction.NONE)
					{
						SpawnDropSquad();
						_map.SelectHex(_mouseOverHex);
					}
				}
				// Resets after the second tap, so the following tap starts a new selection.
				lastHex = null;
			}
			Manager.SelectTarget(lastHex);
			
		}

		public override void Start(Hex mouseOverHex)
		{
			_mouseOverHex = mouseOverHex;
			// The squad must exist before FindDropPositions runs from update, or no landing hexes
			// get assigned.
			CreateDropSquad();
			FindLegalHexPositions();
			update();
		}

		void FindLegalHexPositions()
		{
			_legalDropPositions.Clear();

			// Legal drop hexes are the union of everything a friendly land unit can reach by
			// driving.
			foreach (Unit unit in _units.GetUnitsOfTeam(_team).Where(unit => unit.Tags.Contains("land")))
			{
				// Assumes every unit tagged "land" has a MovementModule; without one this throws.
				MovementModule module = unit.Modules.FindFirst<MovementModule>();
				_legalDropPositions.UnionWith(module.FindReachableFields());
			}

			_legalDropPositionsHighlight.Clear(HighlightSet.Behavior.Instant);
			_legalDropPositionsHighlight.Add(_legalDropPositions, HighlightType.DEPLOYMENT_ZONE, _mouseOverHex);
		}

		public override void Stop()
		{
			base.Stop();
			// Squad units that were never dropped are removed again; after a drop the list is
			// empty, so the dropped units are kept.
			DisbandDropSquad();

			_legalDropPositionsHighlight.Clear(HighlightSet.Behavior.Instant);
			_targetFieldsHighlight.Clear(HighlightSet.Behavior.Instant);
		}

		public override void setMouseOverHex(Hex mouseOverHex)
		{
			if (_mouseOverHex == mouseOverHex)
				return;

			_mouseOverHex = mouseOverHex;
			_map.HoverHex(mouseOverHex);

			update();
		}

		protected virtual void update()
		{
			_targetFieldsHighlight.Clear(HighlightSet.Behavior.Instant);

			if (_mouseOverHex != null)
				FindDropPositions(_mouseOverHex);
		}

		void FindDropPositions(Hex hex)
		{
			_dropPositions.Clear();

			_targetFieldsHighlight.Clear(HighlightSet.Behavior.Instant);

			if (_mouseOverHex != null && _mouseOverHex != null && _legalDropPositions.Contains(_mouseOverHex))
			{
				// Find landing position for each dropsquad unit.
				//
				// every unit wants to land as close as possible to the chosen drop point, but two units should not land on the same hex.
				// The landing hex must be reachable for a unit by driving.
				//
				// so:
				// for each unit, select all legal deploment positions that are not selected by another unit already,
				// pick the one closest to drop point.

				Hex spawnPoint = _mouseOverHex;
				foreach (Unit unit in _dropSquad) {
					MovementModule module = unit.Modules.FindFirst<MovementModule>();
					// Except on the values already assigned stops two units from landing on the
					// same hex. If no hex is free and legal, the unit gets no position.
					Hex pos = _legalDropPositions.Except(_dropPositions.Values)
						.OrderBy(field => field.Distance(spawnPoint))
						.FirstOrDefault(pos2 => module.IsLegalHex(pos2, false));
					if (pos != null)
						_dropPositions[unit] = pos;
				}
				

				foreach (Hex field in _dropPositions.Values)
				    _targetFieldsHighlight.Add(field, HighlightType.ACCESSABLE);
			}
		}

		void CreateDropSquad()
		{
			foreach (string templateName in _dropSquadTemplateNames)
			{
				_dropSquad.Add(_units.Create(templateName, _team));
			}
		}
		void DisbandDropSquad()
		{
			foreach (Unit unit in _dropSquad)
				_units.Remove(unit);
		}

		void SpawnDropSquad()
		{
			// A drop only happens once positions have been assigned, which needs the hovered hex
			// to be a legal drop hex.
			if (_dropPositions.Count > 0)
			{
				List<OrbitalSupportUnit> dropSquad = new List<OrbitalSupportUnit>();
				foreach (Unit unit in _dropPositions.Keys)
					dropSquad.Add(new OrbitalSupportUnit(unit, _dropPositions[unit], SegmentDirection.North));
				_abilities.RequestOrbitalSupport(dropSquad);
				// Removing hands the placed units over to the ability, so Stop removes only the
				// units that found no hex.
				_dropSquad.RemoveAll(_dropPositions.ContainsKey);
			}
		}
	}
}
