using System;
using System.Collections.Generic;
using System.IO;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Units.Weapons {
    /// <summary>
    /// Fills a CombatResolutionTable from semicolon-separated text: a heading row of column names,
    /// then one row per owner weapon type ID.
    /// </summary>
    public class ResolutionTableLoader : IManifestLoader {

        private CombatResolutionTable _table;

        public ResolutionTableLoader(CombatResolutionTable table)
        {
            _table = table;
        }

		public void LoadManifest(IGraphSerializer resolutionTableElement) {
			LoadTable(resolutionTableElement.Text);
		}

        /// <summary>
        /// Loads a csv datatable into a combat resolution table
        /// from a text asset that has been preloaded</summary>
        /// <param name="data">Csv file in string-form</param>
        private bool LoadTable(string data) {
            StringReader reader = new StringReader(data);

            string line = reader.ReadLine();
            char[] splitChars = new char[] { ';' };
            string[] splittedLine;
            // Column i of each row is keyed by heading[i], and heading[0] is never used as a key.
            // Empty cells are dropped, so every row must fill each column.
            string[] heading = line.Split(splitChars, StringSplitOptions.RemoveEmptyEntries);
            line = reader.ReadLine();
            // Reading stops at the first empty line or at the end of the text.
            while (!string.IsNullOrEmpty(line)) {
                splittedLine = line.Split(splitChars, StringSplitOptions.RemoveEmptyEntries);
                string ownerWeaponWeaponTypeID = splittedLine[0];
                Dictionary<string, Weapon.DamageRange> entry = new Dictionary<string, Weapon.DamageRange>();

                for (int i = 1; i < splittedLine.Length; ++i) {
                    // -1 means this pair gets no damage entry.
                    if (splittedLine[i] != "-1") {
                        entry[heading[i]] = parseDamageRange(splittedLine[i]);
                    }                    
                }
                _table.AddToResolutionTable(ownerWeaponWeaponTypeID, entry);
                line = reader.ReadLine();
            }
            return true;
        }
	
        /// <summary>
        /// Parses a string representation of a damage range.
        /// The string is expected to have the following structure:
        /// <pre>
        /// 78-92
        /// or
        /// 80</pre>
        /// </summary>
        /// <returns>The min and max values as a damage range</returns>
        private Weapon.DamageRange parseDamageRange(string text) {
            // Values are percentages. "78-92" gives 0.78 to 0.92, and "80" gives 0.80 to 0.80.
            int seperatorIndex = text.IndexOf('-');
            if (seperatorIndex < 0) {
                float value = int.Parse(text) / 100f;
                return new Weapon.DamageRange(value, value);
            } else {
                float min = int.Parse(text.Substring(0, seperatorIndex)) / 100f;
                float max = int.Parse(text.Substring(seperatorIndex + 1)) / 100f;
                return new Weapon.DamageRange(min, max);
            }
        } 
    }
}
