using System;

namespace GalsaNia.BW.Game.Unity.Components.Projectiles
{
    public static class FX
    {
        public static UnityEngine.GameObject Spawn(UnityEngine.GameObject gameObject) { throw new NotImplementedException(); }

        public static UnityEngine.GameObject Spawn(UnityEngine.GameObject dropShipPrefab, UnityEngine.Vector3 touchDownPos, UnityEngine.Quaternion identity, float v) { throw new NotImplementedException(); }
    }
}
