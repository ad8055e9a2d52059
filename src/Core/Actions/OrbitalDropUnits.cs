/*
 * A trigger action that creates one unit of Team for each template name, places each on its own
 * free field near Field, and passes them all as a single orbital drop squad to OrbitalSupport.
 * When SquadName is set, the dropped units are then moved into that AI squad. RegisterWithGame has
 * to run first, because it stores the map, the unit manager and the AI manager.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.AI;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Missions.Abilities;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Modules;

namespace GalsaNia.BW.Game.Core.Actions
{
    /// <summary>
    /// Drops a squad of new units of the team from orbit; each lands on the free field closest to
    /// Field that it may stand on, and with a squad name they join that AI squad.
    /// </summary>
    public class OrbitalDropUnits : GalsaNia.BW.Game.Core.Triggers.Action
    {
        private Map _map;
        private UnitManager _units;
        private AiManager _ai;

        public int Team { get; set; }
        public Hex Field { get; set; }
        public List<string> SquadTemplateNames { get; set; }
        public string SquadName { get; set; }

        public OrbitalDropUnits()
        {
            SquadTemplateNames = new List<string>();
        }

        public override void RegisterWithGame(GameInstance game)
        {
            base.RegisterWithGame(game);
            _map = game.Map;
            _units = game.Units;
            _ai = game.Ai;
        }

        public override void Execute(Triggers.IEventContext e)
        {
            // The new units are not on the map yet, so the Units check cannot see them. This set
            // stops two units of one drop from getting the same field.
            var taken = new HashSet<Hex>();
            var squad = new List<OrbitalSupportUnit>();
            foreach (string templateName in SquadTemplateNames)
            {
                Unit unit = _units.Create(templateName, Team);
                MovementModule module = unit.Modules.FindFirst<MovementModule>();
                // Candidates are free fields not yet taken, ordered by distance to Field. The
                // first one the unit may legally stand on wins, and a unit without a
                // MovementModule accepts the nearest free field.
                Hex position = _map.Hexes
                    .Where(hex => !taken.Contains(hex) && _map.Units[hex] == null)
                    .OrderBy(hex => hex.Distance(Field))
                    .FirstOrDefault(hex => module == null || module.IsLegalHex(hex, false));
                // When no field fits, the unit that was just created is removed again, and the
                // drop goes on with the remaining templates.
                if (position == null)
                {
                    _units.Remove(unit);
                    continue;
                }
                taken.Add(position);
                squad.Add(new OrbitalSupportUnit(unit, position, SegmentDirection.North));
            }

            // The request is made even if every unit was skipped and the squad list is empty.
            OrbitalSupport.RequestOrbitalSupport(new OrbitalDropSquad(_map, squad));

            if (!string.IsNullOrEmpty(SquadName))
            {
                // Only units that found a field are in the squad list, so only those join
                // SquadName.
                foreach (OrbitalSupportUnit dropped in squad)
                    _ai.ChangeSquad(dropped.Unit, SquadName);
            }
        }

        public override string ToString()
        {
            return string.Format("Drop {0} units of team {1} near {2}", SquadTemplateNames.Count, Team, Field);
        }
    }
}
