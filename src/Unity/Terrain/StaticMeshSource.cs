using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Terrain
{
    /// <summary>
    /// Hands out one existing mesh (a template's or prefab's). The mesh is shared, so disposing
    /// the source leaves it alone.
    /// </summary>
    public class StaticMeshSource : MeshSource, IEnumerable<Mesh>
    {
        private readonly Mesh _mesh;

        public StaticMeshSource(Mesh mesh)
        {
            _mesh = mesh;
            Name = mesh.name;
        }

        public new IEnumerator<Mesh> GetEnumerator()
        {
            yield return _mesh;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
