using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Modules.Interfaces;

namespace GalsaNia.BW.Game.Core.HexMap
{
    /// <summary>
    /// Reads and writes the map's units, one "unit" node each; a unit without x and y is off the
    /// map (e.g. loaded in a container). The modules keep their own state under the unit's node.
    /// </summary>
    public class UnitMapLoader : IMapLoader
    {
        private UnitManager _units;

        public UnitMapLoader(UnitManager units)
        {
            _units = units;
        }

        public void LoadMap(IGraphSerializer element)
        {
            var loaded = new List<KeyValuePair<Unit, IGraphSerializer>>();
            foreach (var unitNode in element.GetChildNodes("unit"))
            {
                int id = unitNode.GetAttribute<int>("id", 0);
                string template = unitNode.GetAttribute("template", "");
                int team = unitNode.GetAttribute<int>("team", 0);
                Unit unit;
                if (unitNode.HasAttribute("x"))
                {
                    var field = new Hex(unitNode.GetAttribute<int>("x", 0), unitNode.GetAttribute<int>("y", 0));
                    var direction = (SegmentDirection)Enum.Parse(typeof(SegmentDirection), unitNode.GetAttribute("direction", "North"));
                    unit = _units.Spawn(id, template, team, field, direction);
                }
                else
                {
                    unit = _units.Create(id, template, team);
                }
                loaded.Add(new KeyValuePair<Unit, IGraphSerializer>(unit, unitNode));
            }
            // Modules read their state once all units exist, as they refer to other units by id.
            foreach (var pair in loaded)
            {
                foreach (var listener in pair.Key.Modules.Find<IGamestateListener>())
                    listener.LoadGameState(pair.Value);
            }
        }

        public void SaveMap(IGraphSerializer element)
        {
            foreach (Unit unit in _units.GetUnits().OrderBy(each => each.Id))
            {
                var unitNode = element.CreateChildNode("unit");
                unitNode.SetAttribute("id", unit.Id);
                unitNode.SetAttribute("template", unit.Template.Name);
                unitNode.SetAttribute("team", unit.Team);
                if (unit.Placement.IsOnMap)
                {
                    unitNode.SetAttribute("x", unit.Placement.Position.X);
                    unitNode.SetAttribute("y", unit.Placement.Position.Y);
                    unitNode.SetAttribute("direction", unit.Placement.Direction);
                }
                foreach (var listener in unit.Modules.Find<IGamestateListener>())
                    listener.SaveGameState(unitNode);
            }
        }
    }
}
