using System;

namespace GalsaNia.BW.Game.Unity.Components
{
    public class GameViewComponent : GameComponent
    {
        public event EventHandler ViewChanged;
        public UnityEngine.Vector3 TopLeftWorld { get; set; }
        public UnityEngine.Vector3 TopRightWorld { get; set; }
        public UnityEngine.Vector3 BottomRightWorld { get; set; }
        public UnityEngine.Vector3 BottomLeftWorld { get; set; }

        protected virtual void UpdateVisibleArea() { throw new NotImplementedException(); }

        public UnityEngine.Vector3 HexToWorld(Core.Hex hex) { throw new NotImplementedException(); }

        public Pixelpracht.Geometry2D.Rectangle2D GetVisibleArea() { throw new NotImplementedException(); }

        public UnityEngine.Vector3 ViewToWorld(UnityEngine.Vector3 vector3) { throw new NotImplementedException(); }

        protected void OnViewChangedInvoker(ManualCamMovement manualCamMovement, object value) { throw new NotImplementedException(); }

        protected UnityEngine.Vector3 ScreenToWorld(UnityEngine.Vector3 mouse) { throw new NotImplementedException(); }
    }
}
