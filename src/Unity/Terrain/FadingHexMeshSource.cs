using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Unity.Terrain
{
    public class FadingHexMeshSource : MeshSource
    {
        public FadingHexMeshSource(Core.Hex a, Core.Hex b, int v1) { throw new NotImplementedException(); }

        public FadingHexMeshSource(IEnumerable<Core.Hex> nodes, float hexEdge, Core.Layers.VisibilityLayer vis, float overlap, bool v) { throw new NotImplementedException(); }
    }
}
