/*
 * A data asset with a unit's visual settings: its prefab, preview scale and offsets, icons, idle
 * animation timing, speeds, and tower rotation settings. It has no behaviour, so the code that
 * reads it decides how each value is used.
 */
namespace GalsaNia.BW.Game.Unity.ScriptableObjects
{
    public class VisualUnit : UnityEngine.ScriptableObject
    {
        public UnityEngine.GameObject Prefab { get; set; }
        public float PreviewScale { get; set; }
        public float PreviewVerticalOffset { get; set; }
        public float PreviewHorizontalOffset { get; set; }
        public string unitname { get; set; }
        public int IdleAnimationCooloff { get; set; }
        public float IdleAnimationVariance { get; set; }
        public UnityEngine.Texture IconBase { get; set; }
        public UnityEngine.Texture Icon { get; set; }
        public float Speed { get; set; }
        public bool VisuallyTurn { get; set; }
        public string Tower { get; set; }
        public float TowerMaxRotation { get; set; }
        public bool Animated { get; set; }
        public UnityEngine.Vector3 TowerLocalForward { get; set; }
        public float MaxSpeed { get; set; }
    }
}
