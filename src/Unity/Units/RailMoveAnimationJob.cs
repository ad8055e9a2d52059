using System;

namespace GalsaNia.BW.Game.Unity.Units
{
    public class RailMoveAnimationJob : AnimationJob
    {
        public RailMoveAnimationJob(UnityEngine.Transform transform, Components.VisiblePath vPath, Components.UnitManagerComponent manager, bool forward, float speed, Guid movementId) { throw new NotImplementedException(); }

        public override void Finish() { throw new NotImplementedException(); }

        public override void LateUpdate() { throw new NotImplementedException(); }

        public override void Start(Components.UnitController controller) { throw new NotImplementedException(); }

        public override void Update() { throw new NotImplementedException(); }
    }
}
