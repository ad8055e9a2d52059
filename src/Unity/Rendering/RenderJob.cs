using System;
using GalsaNia.BW.Game.Unity.Terrain;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Rendering
{
    public class RenderJob : IDisposable
    {
        private readonly int _layer;

        protected readonly IMeshSource _meshSource;
        protected readonly Material _material;

        private readonly bool _destroyMateria;

        [NonSerialized]
        private bool _disposed;

        /// <summary>
        /// Creates a RenderJob.
        /// </summary>
        /// <param name="meshSource">A source of meshes for rendering.</param>
        public RenderJob(IMeshSource meshSource, Material material, bool destroyMateria, int layer = 0)
        {
            _meshSource = meshSource;
            _material = material;
            _destroyMateria = destroyMateria;
            _layer = layer;
        }

        /// <summary>
        /// Render the RenderJob with the transform set to matrix mtx.
        /// </summary>
        /// <param name="cam">The camera that will render the job.</param>
        public virtual void Render(Camera cam, Matrix4x4 mtx, bool receiveShadows = true)
        {
            // DrawMesh queues each mesh for one frame only, so call this every frame; only submesh
            // 0 is drawn, without casting shadows.
            foreach (Mesh mesh in _meshSource)
                Graphics.DrawMesh(mesh, mtx, _material, _layer, cam, 0, null, false, receiveShadows);
        }

        /// <summary>
        /// Render the RenderJob with the transform set to matrix mtx.
        /// </summary>
        public virtual void Render(Matrix4x4 mtx, bool receiveShadows = true)
        {
            foreach (Mesh mesh in _meshSource)
                Graphics.DrawMesh(mesh, mtx, _material, _layer, null, 0, null, false, receiveShadows);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool explicitCall)
        {
            // Later calls do nothing.
            if (_disposed)
                return;

            // The finalizer runs on the GC thread, where Unity objects must not be touched, so
            // meshes and material are freed only on an explicit Dispose.
            if (explicitCall)
            {
                _meshSource.Dispose();

                if (_destroyMateria && _material != null)
                    UnityEngine.Object.Destroy(_material);
            }

            _disposed = true;
        }

        ~RenderJob()
        {
            Dispose(false);
        }

        public void SetTransparency(float alpha)
        {
            // This alters the material itself, so every job sharing this material instance sees
            // the new alpha.
            _material.SetFloat("_Transparency", alpha);
        }
    }
}
