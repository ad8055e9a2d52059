/*
 * Round-trips a 50-node document through PackBase64 and UnpackBase64. It checks that the text
 * matches the original with the same line break, that all 50 nodes come back, and that the node at
 * index 49 keeps its name.
 */
using System.Linq;
using GalsaNia.BW.Game.Core.Resources;
using Xunit;

namespace GalsaNia.BW.Game.Tests
{
    public class ResourceManagerTests
    {
        [Fact]
        public void PackThenUnpackGivesBackTheDocument()
        {
            var doc = ResourceManager.CreateSerializer("battleworldsdata");
            for (int i = 0; i < 50; i++)
            {
                var unit = doc.CreateChildNode("unit");
                unit.SetAttribute("id", i);
                unit.SetAttribute("name", "tank " + i);
            }

            string packed = ResourceManager.PackBase64(doc);
            var unpacked = ResourceManager.UnpackBase64(packed);

            Assert.Equal(doc.GetAsString("\r\n"), unpacked.GetAsString("\r\n"));
            Assert.Equal(50, unpacked.GetChildNodes("unit").Count());
            Assert.Equal("tank 49", unpacked.GetChildNode("unit", 49).GetAttribute("name"));
        }
    }
}
