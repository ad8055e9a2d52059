using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Core.Profiles
{
    /// <summary>
    /// The units the player carries from one map to the next (unit template names), kept in the
    /// profile's "inventory" node.
    /// </summary>
    public class InventoryManager
    {
        private readonly List<string> _units = new List<string>();

        public void Load(IGraphSerializer inventoryNode)
        {
            _units.Clear();
            foreach (var unitNode in inventoryNode.GetChildNodes("unit"))
                _units.Add(unitNode.GetAttribute("template", ""));
        }

        /// <summary>
        /// Places the stored units, in stored order, for the local human player while their might
        /// adds up to at most maxMight; each goes to the free field nearest to the player's units.
        /// Placed units leave the inventory.
        /// </summary>
        public void PlaceInventoryUnits(int maxMight)
        {
            var game = GameApplication.Instance.Game;
            Player human = game.Processor.LastLocalHuman;
            if (human == null)
                return;
            var own = game.Units.GetUnitsOfTeam(human.Team).Where(unit => unit.Placement.IsOnMap).Select(unit => unit.Placement.Position).ToList();
            float might = 0;
            foreach (string name in _units.ToList())
            {
                var template = game.Units.UnitTemplates.GetEntry(name);
                if (template == null)
                    continue;
                float unitMight = template.Properties.ContainsKey("might") ? template.Properties["might"] : 0;
                Hex field = game.Map.Hexes.Where(hex => game.Map.Units[hex] == null && !game.Map.MapObjectLayer[hex].Any()
                    && game.Map.Grounds.GetGroundDefinitionOfField(hex).BuilderPlaceable)
                    .OrderBy(hex => own.Count == 0 ? 0 : own.Min(pos => hex.Distance(pos))).FirstOrDefault();
                if (might + unitMight > maxMight || field == null)
                    continue;
                might += unitMight;
                game.Units.Spawn(game.Units.GetFreeUnitId(), template, human.Team, field, SegmentDirection.North);
                _units.Remove(name);
                Logger.Log("Inventory unit " + name + " placed at " + field, LogLevel.Log);
            }
        }

        public void Save(IGraphSerializer inventoryNode)
        {
            foreach (string name in _units)
                inventoryNode.CreateChildNode("unit").SetAttribute("template", name);
        }
    }
}
