/*
 * Collects vertex, UV, normal, tangent and triangle data in protected lists that subclasses fill,
 * and bakes it into a series of Unity meshes. Subclasses call Reserve before pushing a batch of
 * vertices; if the batch would take the pending count past 65000, Flush first bakes the buffered
 * data into a new Mesh named after Name and clears the buffers. Enumerating flushes whatever
 * remains and yields the baked meshes, which an explicit Dispose destroys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Terrain
{
    public class MeshSource : IMeshSource, IDisposable, IEnumerable<Mesh>, IEnumerable
    {
        [NonSerialized]
        private bool _disposed;
        
        /// <summary>
        /// A single batch larger than this is not split, so it still ends up in one mesh.
        /// </summary>
        private const int VERTEX_CAP = 65000;

        protected List<Vector3> Vertices = null;
        protected List<Vector2> UVs = null;
        protected List<Vector3> Normals = null;
        protected List<Vector4> Tangents = null;
        protected List<int>     Triangles = null;

        private readonly List<Mesh> _meshes = new List<Mesh>();
        private int _vtxPushCnt = 0;
        private string _name;

        protected MeshSource()
        {
            Vertices = new List<Vector3>();
            UVs = new List<Vector2>();
            Normals = new List<Vector3>();
            Tangents = new List<Vector4>();
            Triangles = new List<int>();
        }

        protected virtual void Apply(Mesh mesh)
        {
            // Vertices are assigned before triangles, so the indices refer to vertices the mesh
            // already holds.
            mesh.vertices = Vertices.ToArray();
            mesh.uv = UVs.ToArray();
            mesh.triangles = Triangles.ToArray();
            mesh.normals = Normals.ToArray();
            mesh.tangents = Tangents.ToArray();
            mesh.RecalculateBounds();
        }

        protected virtual void ClearBuffers()
        {
            Vertices.Clear();
            UVs.Clear();
            Normals.Clear();
            Tangents.Clear();
            Triangles.Clear();
        }

        protected void Reserve(int vtxCount)
        {
            // Example: with 64000 pending, Reserve(2000) gives 66000 > 65000, so the pending data
            // is flushed first and the count restarts at 2000.
            if ((_vtxPushCnt + vtxCount) > VERTEX_CAP)
                Flush();
            _vtxPushCnt += vtxCount;
        }

        protected void Flush()
        {
            // Nothing reserved means no mesh is made, so enumerating twice adds no empty mesh.
            if (!(_vtxPushCnt > 0))
                return;
            _vtxPushCnt = 0;

            var m = new Mesh();
            m.name = Name;
            
            Apply(m);
            _meshes.Add(m);
            ClearBuffers();
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool explicitCall)
        {
            if (_disposed)
                return;

            // On the finalizer path the meshes are left alone; only an explicit Dispose destroys
            // them.
            if (explicitCall)
            {
                while (_meshes.Count > 0)
                {
                    UnityEngine.Object.Destroy(_meshes[0]);
                    _meshes.RemoveAt(0);
                }
            }

            _disposed = true;
        }

        public IEnumerator<Mesh> GetEnumerator()
        {
            // Bakes the last partial batch so it is included in the enumeration.
            Flush();
            return _meshes.GetEnumerator();
        }

        ~MeshSource()
        {
            Dispose(false);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
