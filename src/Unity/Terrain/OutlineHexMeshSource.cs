using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Unity.Terrain
{
    public class OutlineHexMeshSource : MeshSource
    {
        public void PushOutline(Core.Hex origin, IEnumerable<Core.Hex> fields, UnityEngine.Color color, float hexEdge) { throw new NotImplementedException(); }
    }
}
