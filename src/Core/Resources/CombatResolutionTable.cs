/*
 * Stores, for each weapon key, a dictionary of damage ranges keyed by a second string.
 */
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Units.Weapons;

namespace GalsaNia.BW.Game.Core.Resources
{
    public class CombatResolutionTable
    {
        private Dictionary<string, Dictionary<string, Weapon.DamageRange>> _table = new Dictionary<string, Dictionary<string, Weapon.DamageRange>>(); 

        public void AddToResolutionTable(string weapon, Dictionary<string, Weapon.DamageRange> table)
        {
            // The indexer overwrites an existing entry for the same weapon instead of throwing.
            _table[weapon] = table;
        }
    }
}
