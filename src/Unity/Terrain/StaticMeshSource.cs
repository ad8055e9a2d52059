using System;

namespace GalsaNia.BW.Game.Unity.Terrain
{
    public class StaticMeshSource : MeshSource
    {
        public StaticMeshSource(UnityEngine.Mesh each) { throw new NotImplementedException(); }
    }
}
