using System;
using GalsaNia.BW.Game.Unity.Terrain;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components
{
    /// <summary>
    /// The game's view on the map: the camera's footprint on the ground plane (y = 0) in world and
    /// hex coordinates.
    /// </summary>
    public class GameViewComponent : GameComponent
    {
        public event EventHandler ViewChanged;
        public Vector3 TopLeftWorld { get; private set; }
        public Vector3 TopRightWorld { get; private set; }
        public Vector3 BottomRightWorld { get; private set; }
        public Vector3 BottomLeftWorld { get; private set; }

        private Camera ViewCamera
        {
            get
            {
                Camera cam = camera;
                if (cam == null) cam = Camera.main;
                return cam;
            }
        }

        /// <summary>
        /// Stores the ground points under the four screen corners and tells the listeners.
        /// </summary>
        protected virtual void UpdateVisibleArea()
        {
            TopLeftWorld = ViewToWorld(new Vector3(0, 1));
            TopRightWorld = ViewToWorld(new Vector3(1, 1));
            BottomRightWorld = ViewToWorld(new Vector3(1, 0));
            BottomLeftWorld = ViewToWorld(new Vector3(0, 0));
            OnViewChangedInvoker(this, null);
        }

        public Vector3 HexToWorld(Core.Hex hex)
        {
            return HexGrid.HexToWorldPos(hex, HexEdge);
        }

        /// <summary>
        /// The hexes under the camera as it is now: the bounds of the four corner hexes, grown by
        /// one hex so that fields cut by the screen edge count as visible.
        /// </summary>
        public Pixelpracht.Geometry2D.Rectangle2D GetVisibleArea()
        {
            Core.Hex first = HexGrid.WorldToHex(ViewToWorld(new Vector3(0, 1)), HexEdge);
            var area = new Pixelpracht.Geometry2D.Rectangle2D(first.X, first.Y, 0, 0);
            foreach (var corner in new[] { new Vector3(1, 1), new Vector3(1, 0), new Vector3(0, 0) })
            {
                Core.Hex hex = HexGrid.WorldToHex(ViewToWorld(corner), HexEdge);
                area.Add(hex.X, hex.Y);
            }
            area.ApplyMargin(1, 1);
            return area;
        }

        /// <summary>
        /// The ground point under a viewport position (0..1 on both axes, origin bottom left).
        /// </summary>
        public Vector3 ViewToWorld(Vector3 viewportPosition)
        {
            Camera cam = ViewCamera;
            return ScreenToWorld(new Vector3(viewportPosition.x * cam.pixelWidth, viewportPosition.y * cam.pixelHeight));
        }

        protected void OnViewChangedInvoker(object sender, object value)
        {
            if (ViewChanged != null)
                ViewChanged(sender, EventArgs.Empty);
        }

        /// <summary>
        /// The ground point under a screen position in pixels.
        /// </summary>
        protected Vector3 ScreenToWorld(Vector3 mouse)
        {
            Ray ray = ViewCamera.ScreenPointToRay(mouse);
            Plane ground = new Plane(Vector3.up, Vector3.zero);
            float enter;
            ground.Raycast(ray, out enter);
            return ray.GetPoint(enter);
        }
    }
}
