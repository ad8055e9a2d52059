using System;

namespace GalsaNia.BW.Game.Unity.Units
{
    public class RailMoveAnimationJob : AnimationJob
    {
        public RailMoveAnimationJob(UnityEngine.Transform transform, Components.VisiblePath vPath, Components.UnitManagerComponent manager, bool forward, float speed, Guid movementId) { }

        public override void Finish() { }

        public override void LateUpdate() { }

        public override void Start(Components.UnitController controller) { }

        public override void Update() { }
    }
}
