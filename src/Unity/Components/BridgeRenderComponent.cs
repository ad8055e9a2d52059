/*
 * Places bridge meshes on street hexes whose street id matches a bridge template from the resource
 * cache. InitializeComponent finds the terrain and street components, builds the pattern lookup
 * tables and subscribes to street changes; those changes only set ForceRebuild on the base render
 * component. Rebuild refills the tables and emits one positioned render job per matching hex. It
 * picks the mesh variant and rotation from a six-bit connection pattern. Nothing is rendered while
 * the street component is inactive.
 */
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Unity.ScriptableObjects;
using GalsaNia.BW.Game.Unity.Terrain;
using GalsaNia.BW.Game.Unity.Rendering;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components
{
  [AddComponentMenu("GalsaNia/Battleworlds/Rendering/Bridge")]
  public class BridgeRenderComponent : RenderComponent
  {
    public int BaseRotation = 180;
    public float HeightThreshold = -0.1f;

    private int[] _indexTable;
    private int[] _rotationTable;

    private TerrainRenderComponent _terrain = null;
    private StreetRenderComponent _streets = null;

    public override bool InitializeComponent()
    {
      _terrain = GameApp.Components.Find<TerrainRenderComponent>();
      _streets = GameApp.Components.Find<StreetRenderComponent>();
      if(_terrain == null || _streets == null || !base.InitializeComponent())
        return false;

      InitLookupTables();

      this.Game.Map.Streets.OnAreaChanged += OnStreetsChanged;

      return true;
    }

    public override void DeinitializeComponent()
    {
      base.DeinitializeComponent();

      _terrain = null;

      this.Game.Map.Streets.OnAreaChanged -= OnStreetsChanged;
    }

    private void InitLookupTables()
    {
      // 2^6 = 64 different connection patterns.
      _indexTable = new int[64];
      _rotationTable = new int[64];

      FillTable( 1, 0, BaseRotation);
      FillTable( 9, 1, BaseRotation);
      FillTable( 3, 2, BaseRotation);
      FillTable( 5, 3, BaseRotation);
      FillTable( 7, 4, BaseRotation);
      FillTable(11, 5, BaseRotation);
      FillTable(13, 6, BaseRotation);
      FillTable(15, 7, BaseRotation);
      FillTable(21, 8, BaseRotation);
      FillTable(27, 9, BaseRotation);
      FillTable(29, 10, BaseRotation);
      FillTable(31, 11, BaseRotation);
      FillTable(63, 12, BaseRotation);
    }

    /// <summary>
    /// Writes the seed pattern and its five rotations, shifting right within six bits so bit 0
    /// moves to bit 5. For flags 1 and rotation 180, the patterns 1, 32, 16, 8, 4 and 2 get angles
    /// 180, 120, 60, 0, -60 and -120, because C# % keeps the sign. A pattern that maps onto itself,
    /// such as 63, is overwritten each step and keeps the last angle written.
    /// </summary>
    private void FillTable(int flags, int index, int rotation)
    {
        // Compute 6 different rotations for the initial pattern and fill the table.
        for(int i = 0; i < 6; i++)
        {
          _indexTable[flags] = index;
          _rotationTable[flags] = (rotation - ((i * 60))) % 360;
          // Rotate the bit vector by one position
          flags = ((flags & 0x3E) >> 1) | ((flags & 0x01) << 5);
        }
    }

    private void OnStreetsChanged(object sender, AreaChangeEventArgs e)
    {
      ForceRebuild = true;
    }

    protected override void Rebuild()
    {
      InitLookupTables();

      CreateMeshes(2500);
    }

    /// <summary>
    /// Returns the height of the first bridge template whose StreetID equals the street at field.
    /// If none matches, height is left untouched and the method returns false.
    /// </summary>
    public bool ModifyGroundHeight(Hex field, ref float height)
    {
      var street = this.Game.Map.Streets[field];

      foreach(var bridge in ResourceCache.Get<VisualBridge>("Bridges"))
      {
        if(bridge.StreetID == street)
        {
          height = bridge.Height;
          return true;
        }
      }

      return false;
    }

    private void CreateMeshes(int baseRenderQueue)
    {
      ClearRenderJobs();

      StreetLayer streets = this.Game.Map.Streets;

      foreach(VisualBridge tmpl in ResourceCache.Get<VisualBridge>("Bridges"))
      {
        foreach(Hex field in streets.Where(id => id == tmpl.StreetID))
        {

          // 0xff keeps every bit when the field is at or below HeightThreshold, so there only
          // street connectivity decides.
          int flags = 0xff;

          if(_terrain.GetFieldHeight(field) > this.HeightThreshold)
            flags = _terrain.GetHeightFlags(field, this.HeightThreshold);

          // Street ids above 0xff read their connection bits through the upper-byte mask.
          int bits = (tmpl.StreetID > 0xff) ? 0xff00 : 0xff;

          if(flags > 0)
            flags &= streets.GetFlags(field, bits);

          // The combined flags index the 64-entry tables directly, so they must be below 64 here.
          if(flags > 0)
          {
            int regionIdx = GetRegionID(field.X, field.Y);
            Vector3 position = HexGrid.HexToWorldPos(field, 1f);
            IMeshSource mesh = tmpl.GetMeshSource(_indexTable[flags]);
            Material material = tmpl.GetMaterial(_indexTable[flags]);
            float angle = _rotationTable[flags];

            AddRenderJob(new PositionedRenderJob(mesh, material, false, position, angle, 1.0f), regionIdx);
          }
        }
      }
    }

    protected override void Render()
    {
      if(_streets.Active)
        base.Render();
    }
  }
}
