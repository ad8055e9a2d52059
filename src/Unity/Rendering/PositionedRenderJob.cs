/*
 * A render job that places its meshes with its own transform, built from a position, a turn about
 * Y and a scale in X and Z. The caller's matrix is applied on top of that transform.
 */
namespace GalsaNia.BW.Game.Unity.Rendering
{
    using GalsaNia.BW.Game.Core;
    using GalsaNia.BW.Game.Unity.Terrain;
    using UnityEngine;

    public class PositionedRenderJob : RenderJob
    {
        /// <summary>
        /// Static, so it switches shadow casting for every positioned job at once.
        /// </summary>
        public static bool CastShadows=false;
        public Matrix4x4 Matrix;

        public PositionedRenderJob(IMeshSource meshSource, Material material, bool destroyMaterial, Vector3 position, float rotation=0f, float scale=1f)
            : base(meshSource, material, destroyMaterial)
        {
            // The Y scale stays 1, so scale widens the mesh without changing its height.
            Matrix = Matrix4x4.TRS(position, Quaternion.Euler(0, rotation, 0), new Vector3(scale, 1, scale));   
        }
       
        public override void Render(Matrix4x4 mtx, bool receiveShadows=true)
        {
            foreach (var mesh in _meshSource)
            {
                // mtx*Matrix applies the job's own transform first and the caller's matrix after
                // it.
                Graphics.DrawMesh(mesh, mtx*Matrix, _material, 0, null, 0, null, CastShadows, receiveShadows);                
            }
        }

    }
}
