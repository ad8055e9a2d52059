using System;

namespace GalsaNia.BW.Game.Unity.Units
{
    public class SimpleMoveTurnAnimationJob : AnimationJob
    {
        public SimpleMoveTurnAnimationJob(UnityEngine.Transform transform, float v) { throw new NotImplementedException(); }

        public UnityEngine.Vector3 TargetPosition { get; set; }
        public UnityEngine.Quaternion TargetRotation { get; set; }

        public override void Finish() { throw new NotImplementedException(); }

        public override void LateUpdate() { throw new NotImplementedException(); }

        public override void Start(Components.UnitController controller) { throw new NotImplementedException(); }

        public override void Update() { throw new NotImplementedException(); }
    }
}
