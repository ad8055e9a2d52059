/*
 * Draws a flat quad between two transforms, widening each end along its transform's right axis, in
 * a single vertex color. The width and transform setters mark it dirty. Draw rebuilds the mesh
 * when it is dirty or when either transform has moved or turned since the last rebuild, then
 * submits it on the Effects layer. SetTransforms must come before Draw, which reads both
 * transforms unconditionally. SetColor rewrites only the colors and applies the existing buffers
 * at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using GalsaNia.BW.Game.Unity.Terrain;

namespace GalsaNia.BW.Game.Unity.Rendering
{
  public class BatchedLine
  {
    private Color _color;

    private Transform _startTransform;
    private Transform _endTransform;

    private Vector3 lastStartPos;
    private Vector3 lastEndPos;
    private Quaternion lastStartRot;
    private Quaternion lastEndRot;

    protected List<Vector3> Vertices = null;
    protected List<Vector2> UVs = null;
    protected List<Vector3> Normals = null;
    protected List<int> Triangles = null;
    private List<Color> Colors;

    private float _width;

    private Mesh _lineMesh;

    private bool _dirty = true;

    public Material material;

    public BatchedLine()
    {
      _lineMesh = new Mesh();
      _lineMesh.name = "BatchedLine";

      Vertices = new List<Vector3>();
      UVs = new List<Vector2>();
      Normals = new List<Vector3>();
      Triangles = new List<int>();
      Colors = new List<Color>();
    }

    public void SetTransforms(Transform start, Transform end)
    {
      _startTransform = start;
      _endTransform = end;
      _dirty = true;
    }

    /// <summary>
    /// Before the first rebuild there are no vertices, so this applies an empty mesh.
    /// </summary>
    public void SetColor(Color color)
    {
      _color = color;
      RecalculateColors();
      Apply(_lineMesh);
    }

    public void SetWidth(float width)
    {
      _width = width;
      _dirty = true;
    }

    protected virtual void ClearBuffers()
    {
      Vertices.Clear();
      UVs.Clear();
      Normals.Clear();
      Triangles.Clear();
      Colors.Clear();
    }

    protected virtual void Apply(Mesh mesh) 
    {
      // Vertices are assigned before triangles so Unity checks the indices against the new vertex
      // array. Colors must match the vertex count.
      mesh.vertices = Vertices.ToArray();
      mesh.uv = UVs.ToArray();
      mesh.triangles = Triangles.ToArray();
      mesh.normals = Normals.ToArray();
      mesh.colors = Colors.ToArray();
      mesh.RecalculateBounds();
    }

    private void RecalculateColors()
    {
      Colors = new List<Color>();
      for(int i = 0; i < Vertices.Count; i++) {
        Colors.Add(_color);
      }
    }

    private void RecalculateMesh()
    {
      ClearBuffers();

      //triangulation
      Vector3 cameraPerspective = Camera.main.transform.forward;
      
      // Each end spans half the width on either side: a width of 0.2 puts a and b 0.1 from the
      // start position.
      Vector3 a = _startTransform.position - 0.5f * _width * _startTransform.right;
      Vector3 b = _startTransform.position + 0.5f * _width * _startTransform.right;
      Vector3 c = _endTransform.position - 0.5f * _width * _endTransform.right;
      Vector3 d = _endTransform.position + 0.5f * _width * _endTransform.right;

      // U runs from 0 at the start to 1 at the end. V is 1 on the -right side and 0 on the +right
      // side.
      PushVertex(a, new Vector2(0, 1));
      PushVertex(b, new Vector2(0, 0));
      PushVertex(c, new Vector2(1, 1));
      PushVertex(d, new Vector2(1, 0));

      for(int i = 0; i < 4; i++)
        Normals.Add(Vector3.up);

      // Triangles (0,1,2) and (1,3,2) cover the quad a, b, d, c with the same winding.
      Triangles.Add(0);
      Triangles.Add(1);
      Triangles.Add(2);
      Triangles.Add(1);
      Triangles.Add(3);
      Triangles.Add(2);

      RecalculateColors();

      Apply(_lineMesh);

      _dirty = false;
    }

    private void PushVertex(Vector3 vertex, Vector2 uv)
    {
      Vertices.Add(vertex);
      UVs.Add(uv);
    }

    public void Draw()
    {
      if(_dirty ||
      lastStartPos != _startTransform.position ||
      lastEndPos != _endTransform.position ||
      lastStartRot != _startTransform.rotation ||
      lastEndRot != _endTransform.rotation)
      {
        lastStartPos = _startTransform.position;
        lastEndPos = _endTransform.position;
        lastStartRot = _startTransform.rotation;
        lastEndRot = _endTransform.rotation;
        RecalculateMesh();
      }

      Matrix4x4 matrix = new Matrix4x4();
      // Uses the identity transform because the vertices are already in world space.
      matrix.SetTRS(new Vector3(), Quaternion.identity, new Vector3(1, 1, 1));
      Graphics.DrawMesh(_lineMesh, matrix, this.material, LayerMask.NameToLayer("Effects"));
    }
  }
}
