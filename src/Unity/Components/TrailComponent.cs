/*
 * Builds a ground trail behind the object as a growing strip mesh. Update adds a pair of points,
 * one on either side of the object, whenever it has moved more than TrailWidth since the last
 * pair. It draws the mesh every frame. The mesh is created lazily at the first pair and anchored
 * at the object's position at that moment. Reset drops it, so the next pair starts a new trail.
 */
using GalsaNia.BW.Game.Unity.Terrain;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components
{
  /// <summary>
  /// Trail Component
  /// Contains the rendering information for trails done by hero units
  /// </summary>
  public class TrailComponent : MonoBehaviour
  {
    /// <summary>
    /// Points are stored relative to Position, which Render uses as the mesh translation.
    /// </summary>
    private struct RenderJob
    {
      public Mesh Mesh;
      public StripMeshSource MeshSource;
      public Vector3 Position;

      public RenderJob(Mesh mesh, StripMeshSource source, Vector3 position)
      {
        Mesh = mesh;
        MeshSource = source;
        Position = position;
      }
    }

    public Material Material;
    public float TrailWidth;

    private RenderJob _renderJob;
    private Vector3 _oldPos;
    private float _trailULength;

    int BASE_TERRAIN_RENDER_QUEUE = 2500;

    public void Update()
    {
      // _oldPos starts at the origin, so the first Update extends the trail unless the object is
      // within TrailWidth of it.
      Vector3 position = this.gameObject.transform.position;
      //Only update if the new location is different enough from the old
      if((position - _oldPos).magnitude > TrailWidth)
      {
        Debug.LogWarning("Extend Trail");
        ExtendTrail();
        _oldPos = position;
      }
      Render();
    }

    private void Render()
    {
      Material.renderQueue = BASE_TERRAIN_RENDER_QUEUE + 50;

      if(_renderJob.Mesh == null)
        return;

      Matrix4x4 pos;
      pos = new Matrix4x4();
      pos.SetTRS(_renderJob.Position, Quaternion.identity, Vector3.one);

      // Draws on layer 0 for all cameras, using submesh 0, without casting shadows but receiving
      // them.
      Graphics.DrawMesh(_renderJob.Mesh, pos, Material, 0, null, 0, null, false, true);
    }

    /// <summary>
    /// Extend the trail for hero visual Effects:
    /// Creates a line segment where the Hero just moved</summary>
    private void ExtendTrail()
    {
      // U advances 0.25 per pair and wraps into (0, 1]: 0.25, 0.5, 0.75, 1.0, then 0.25 again.
      _trailULength += 0.25f;
      while(_trailULength > 1)
        _trailULength--;

      //Find line segment vectors
      Vector3 projectedPosition = this.gameObject.transform.position + new Vector3(0, 0.1f, 0);
      // This is half of TrailWidth along the object's local -x, so the two points end up
      // TrailWidth apart and 0.1 above the object.
      Vector3 right = this.gameObject.transform.rotation * new Vector3(-1, 0, 0) * 0.5f * this.TrailWidth;

      AddPointToJob(projectedPosition - right);
      AddPointToJob(projectedPosition + right);

      _renderJob.MeshSource.Apply(_renderJob.Mesh);
    }

    private void AddPointToJob(Vector3 point)
    {
      if(_renderJob.Mesh == null)
      {
        this.CreateTrailMesh();
      }
      _renderJob.MeshSource.PushPoint(point - _renderJob.Position, new Vector3(0, 1, 0), _trailULength);
    }

    private void CreateTrailMesh()
    {
      Mesh mesh = new Mesh();
      StripMeshSource source = new StripMeshSource(2);
      source.Apply(mesh);
      _renderJob = new RenderJob(mesh, source, this.gameObject.transform.position);
    }

    internal void Reset()
    {
      _renderJob.Mesh = null;
      _renderJob.MeshSource = null;
    }
  }
}
