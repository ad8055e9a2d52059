/*
 * Converts between a map's ground and street layers and a text form with one line per row and one
 * "ground|street" token per cell. SaveMap writes that text into a serializer node, and LoadMap
 * parses it back into the layers taken from the map at construction.
 */
using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Core.Resources;

using System;
using System.IO;
using System.Text;

namespace GalsaNia.BW.Game.Core.HexMap
{
    public class GroundMapLoader : IMapLoader
    {
        private HexFieldMap _grounds;
        private StreetLayer _streets;

        public GroundMapLoader(Map map)
        {
			_grounds = map.Grounds;
            _streets = map.Streets;
        }

        public void LoadMap(IGraphSerializer element) {
            LoadLegacyMap(element.Text, _grounds, _streets);
        }

        public static string MapToString (HexFieldMap grounds, StreetLayer streets)
		{
			// Each cell becomes "ground|street" plus a space, and rows are joined by
			// Environment.NewLine with none after the last: a 2x1 map holding ground 3 with street
			// 0 and ground 5 with street 2 gives "3|0 5|2 ".
			StringBuilder builder = new StringBuilder(grounds.Height * grounds.Width * 5);
			for (int i = 0; i < grounds.Height; i++)
			{
				for (int j = 0; j < grounds.Width; j++)
				{
					builder.Append(grounds.GetData(j, i));
					builder.Append('|');
					builder.Append(streets.GetData(j, i));
					builder.Append(' ');
				}
				if (i != grounds.Height - 1)
					builder.Append(Environment.NewLine);
			}
			return builder.ToString();
		}

		public void SaveMap(IGraphSerializer element)
		{
			element.Text = MapToString (_grounds, _streets);
		}

        public static void LoadLegacyMap(string data, HexFieldMap grounds, StreetLayer streets) {
            StringReader reader = new StringReader(data);
            for (int y = 0; y < grounds.Height; y++)
			{
				var line = reader.ReadLine();
				// The trailing space yields an empty final token that the x < Width bound never
				// reads. A missing row or a token without '|' makes parsing throw.
				var tokens = line.Split(' ');
				for (int x = 0; x < grounds.Width; x++) {
					var token = tokens[x];
					int groundId = int.Parse(token.Substring(0, token.IndexOf('|')));
					int streetId = int.Parse(token.Substring(token.IndexOf('|') + 1));
					streets.SetData(x, y, streetId);
					grounds.SetData(x, y, groundId);
				}
			}
        }
    }
}
