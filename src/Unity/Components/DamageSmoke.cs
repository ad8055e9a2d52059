using System;

namespace GalsaNia.BW.Game.Unity.Components
{
    public class DamageSmoke : UnityEngine.MonoBehaviour
    {
        public void Explode() { throw new NotImplementedException(); }

        public void HideStunEffect() { throw new NotImplementedException(); }

        public void setSmoke(int v) { throw new NotImplementedException(); }

        public void ShowStunEffect() { throw new NotImplementedException(); }
    }
}
