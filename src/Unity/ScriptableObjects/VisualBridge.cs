/*
 * Supplies materials and mesh sources for the prefabs of a bridge, addressed by placable index.
 */
using System.Linq;
using GalsaNia.BW.Game.Unity.Terrain;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.ScriptableObjects
{
    public class VisualBridge : ScriptableObject
    {
        public int        StreetID;
        public float      Height;
        public GameObject[] Placables;

        private StaticMeshSource[] _meshSources;

        public Material GetMaterial(int index)
        {
            return Placables[index].renderer.sharedMaterial;
        }

        public IMeshSource GetMeshSource(int index)
        {
            ConditionallyInitializeMeshSources();

            return _meshSources[index];
        }

        /// <summary>
        /// Builds one StaticMeshSource per placable in array order on the first request and caches
        /// them, so later changes to Placables are not picked up.
        /// </summary>
        private void ConditionallyInitializeMeshSources()
        {
            if (_meshSources != null) return;

            _meshSources = Placables
                .Select(each => each.GetComponent(typeof(MeshFilter)))
                .Cast<MeshFilter>()
                .Select(each => each.sharedMesh)
                .Select(each => new StaticMeshSource(each))
                .ToArray();
        }
    }
}
