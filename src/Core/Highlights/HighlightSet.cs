/*
 * Groups highlight entries under an origin hex, a main type and a color that every constructor
 * sets to opaque white. Each entry pairs a hex with its own type, direction and optional icon
 * name.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.HexMap;
using Pixelpracht.Drawing;

namespace GalsaNia.BW.Game.Core.Highlights
{
    public class HighlightSet
	{
        public HighlightManager Owner;

        /// <summary>
        /// Entry is a struct with default value equality, so the set merges entries identical in
        /// every field but keeps the same hex twice when type, direction or icon differ; Fields can
        /// then list a hex more than once.
        /// </summary>
        public HashSet<Entry> Entries;

        public Hex Origin;
        public HighlightType Type;
        public IEnumerable<Hex> Fields {
            get { return (from each in Entries select each.Field); }
        }

        public Color color;

		public enum Behavior
		{
			Instant,
			Shrink,
			Vanish
		}

		public HighlightSet(Hex origin, IEnumerable<Hex> hexCollection, HighlightType type)
		{
			Origin = origin;
			Type = type;
			Entries = new HashSet<Entry> ();
			foreach (var each in hexCollection) {
				Entries.Add (new Entry (type, each));
			}
            color = new Color(1.0, 1.0, 1.0, 1.0);
		}

        public HighlightSet(Hex hex, HighlightType type) {
            Origin = hex;
            Type = type;
            Entries = new HashSet<Entry> ();
            Entries.Add (new Entry (type, hex));
            color = new Color(1.0, 1.0, 1.0, 1.0);
        }

		/// <summary>
		/// Entries keep their own types; mainType only sets Type.
		/// </summary>
		public HighlightSet(Hex origin, IEnumerable<Entry> highlights, HighlightType mainType) {
			Origin = origin;
			Type = mainType;
			Entries = new HashSet<Entry> (highlights);
            color = new Color(1.0, 1.0, 1.0, 1.0);
		}

		public struct Entry
		{
			/// <summary>
			/// An entry given no direction points North.
			/// </summary>
			public Entry(HighlightType type, Hex field, SegmentDirection dir = SegmentDirection.North, string iconName = null) {
				Type = type;
				Field = field;
				Dir = dir;
				IconName = iconName;
			}

			public HighlightType Type;
			public Hex Field;
			public SegmentDirection Dir;
			public string IconName;
		}
	}
}
