using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components
{
    /// <summary>
    /// The water plane: scrolls its main texture so the surface seems to flow.
    /// </summary>
    public class Water : MonoBehaviour
    {
        public Vector2 FlowSpeed = new Vector2(0.01f, 0.005f);

        private Vector2 _offset;

        private void Update()
        {
            _offset += FlowSpeed * Time.deltaTime;
            renderer.sharedMaterial.SetTextureOffset("_MainTex", _offset);
        }
    }
}
