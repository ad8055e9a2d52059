namespace GalsaNia.BW.Game.Unity.Units
{
    public class SimpleMoveTurnAnimationJob : AnimationJob
    {
        public SimpleMoveTurnAnimationJob(UnityEngine.Transform transform, float v) { }

        public UnityEngine.Vector3 TargetPosition { get; set; }
        public UnityEngine.Quaternion TargetRotation { get; set; }

        public override void Finish() { }

        public override void LateUpdate() { }

        public override void Start(Components.UnitController controller) { }

        public override void Update() { }
    }
}
