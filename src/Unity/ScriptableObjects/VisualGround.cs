/*
 * Data for how a ground looks and sounds: its map id, minimap colour, material, field height and
 * soundscape name.
 */
namespace GalsaNia.BW.Game.Unity.ScriptableObjects
{
    public class VisualGround : UnityEngine.ScriptableObject
    {
        public int MapID { get; set; }
        public UnityEngine.Color MinimapColor { get; set; }
        public UnityEngine.Material Material { get; set; }
        public float FieldHeight { get; set; }
        public string Soundscape { get; set; }
    }
}
