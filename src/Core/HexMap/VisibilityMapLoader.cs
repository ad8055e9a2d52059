/*
 * Saves and restores, per team, which hexes are discovered and which vision beacons exist. SaveMap
 * writes a "beacons" and a "discovered" child node for each team, and LoadMap reads them back into
 * the layers of the map's visibility collection taken at construction. Discovered state is a text
 * grid of '0' and '1' characters per row; beacons are child nodes carrying position, vision,
 * expiry turn and an optional id.
 */
using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units;

using System.IO;
using System;
using System.Linq;
using System.Text;

namespace GalsaNia.BW.Game.Core.HexMap
{
    public class VisibilityMapLoader : IMapLoader
    {
        private VisibilityLayerCollection _visibilities = null;

        public VisibilityMapLoader(Map map)
        {
            _visibilities = map.Visibility;
        }

        public void LoadMap(IGraphSerializer element)
        {
            foreach (var line in element.GetChildNodes("discovered"))
            {
                // A node without a team attribute applies to team 0. Each row must have at least
                // Width characters, and any character other than '0' marks the hex discovered.
                int team = line.GetAttribute<int>("team", 0);

                VisibilityLayer layer = _visibilities.GetLayer(team);

                StringReader reader = new StringReader(line.Text);
                for (int y = 0; y < layer.Height; y++) {
                    string data = reader.ReadLine();
                    for (int x = 0; x < layer.Width; x++) {
                      layer[x, y].Discovered = data[x] != '0';
                    }
                }
            }

            // Every known team's beacons are cleared before the stored ones are added, so loaded
            // beacons replace existing ones. Discovered flags of teams absent from the data are
            // left as they were.
            foreach (var team in _visibilities.Teams)
            {
                _visibilities.GetLayer(int.Parse(team)).ClearBeacons();
            }

            foreach (var child in element.GetChildNodes("beacons"))
            {
                int team = child.GetAttribute<int>("team", 0);
                VisibilityLayer layer = _visibilities.GetLayer(team);
                foreach (var beaconChild in child.GetChildNodes("beacon"))
                {
                    VisionBeacon beacon = new VisionBeacon();
                    beacon.Position = new Hex(beaconChild.GetAttribute<int>("x", 0), beaconChild.GetAttribute<int>("y", 0));
                    beacon.VisionPoints = beaconChild.GetAttribute<int>("vision", 0);
                    // Missing attributes default to 0, except "until", which defaults to
                    // int.MaxValue, and "id", which defaults to null.
                    beacon.UntilTurn = beaconChild.GetAttribute<int>("until", int.MaxValue);
                    beacon.ID = beaconChild.GetAttribute("id", null);
                    layer.AddBeacon(beacon);
                }
            }
        }

        public void SaveMap(IGraphSerializer element)
        {
            // Team names sort as strings, so "10" comes before "2"; each must parse as an int.
            foreach (string teamName in _visibilities.Teams.OrderBy(team => team))
            {
                int team = int.Parse(teamName);
                VisibilityLayer layer = _visibilities.GetLayer(team);

                IGraphSerializer beaconNode = element.CreateChildNode("beacons");
                beaconNode.SetAttribute("team", team);

                foreach (var b in layer.Beacons)
                {
                    IGraphSerializer beaconData = beaconNode.CreateChildNode("beacon");
                    beaconData.SetAttribute("x", b.Position.X);
                    beaconData.SetAttribute("y", b.Position.Y);
                    beaconData.SetAttribute("vision", b.VisionPoints);
                    beaconData.SetAttribute("until", b.UntilTurn);
                    // The id is written only when present, and a missing id loads back as null.
                    if (b.ID != null) beaconData.SetAttribute("id", b.ID);
                }

                IGraphSerializer discoveredNode = element.CreateChildNode("discovered");
                discoveredNode.SetAttribute("team", team);

                StringBuilder sb = new StringBuilder();
                for (int y = 0; y < layer.Height; y++)
                {
                    for (int x = 0; x < layer.Width; x++)
                    {
                        char fieldData = layer.IsDiscovered(x, y) ? '1' : '0';
                        sb.Append(fieldData);
                    }
                    // A 3x2 layer with (0,0), (2,0) and (2,1) discovered gives "101" and "001" on
                    // separate lines, with no newline after the last row.
                    if (y < layer.Height - 1) sb.Append(Environment.NewLine);
                }
                discoveredNode.Text = sb.ToString();
            }
        }
    }
}
