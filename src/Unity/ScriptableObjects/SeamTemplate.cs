/*
 * Base for seam templates; it pairs ground type strings with a helper that turns a prefab into a
 * seam object.
 */
using GalsaNia.BW.Game.Core;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.ScriptableObjects
{
    public class SeamTemplate : ScriptableObject
    {
        public string    InnerGroundTypes;
        public string    OuterGroundTypes;

        /// <summary>
        /// Copies references to the prefab's shared mesh and material; Scale and Rotation stay 0
        /// for subclasses to set.
        /// </summary>
        protected SeamObject CreateSeamObject(GameObject prefab)
        {
            var seamObject      = new SeamObject();
            var meshFilter      = (MeshFilter) prefab.GetComponent("MeshFilter");
            seamObject.Mesh     = meshFilter.sharedMesh;
            seamObject.Material = prefab.renderer.sharedMaterial;
            return seamObject;
        }

        public class SeamObject
        {
            public Mesh     Mesh;
            public Material Material;
            public float    Scale;
            public float    Rotation;
        }
    }
}
