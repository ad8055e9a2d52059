/*
 * Extends VisualGround with foliage settings: a material, a size range, a density, a sprite
 * sheet's rows, columns and sprite count, and texture and mesh offsets. It holds data only.
 */
namespace GalsaNia.BW.Game.Unity.ScriptableObjects
{
    public class FoliageVisualGround : VisualGround
    {
        public UnityEngine.Material FoliageMaterial { get; set; }
        public float FoliageMinSize { get; set; }
        public float FoliageMaxSize { get; set; }
        public int FoliageDensity { get; set; }
        public UnityEngine.Vector2 FoliageTextureOffset { get; set; }
        public UnityEngine.Vector2 FoliageTextureSpriteRowsAndColumns { get; set; }
        public int FoliageTextureSpriteCount { get; set; }
        public UnityEngine.Vector3 FoliageMeshOffset { get; set; }
    }
}
