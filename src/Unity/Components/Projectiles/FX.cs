using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components.Projectiles
{
    /// <summary>
    /// Spawns a copy of an effect or wreck prefab; the caller owns and destroys it.
    /// </summary>
    public static class FX
    {
        public static GameObject Spawn(GameObject prefab)
        {
            return Object.Instantiate(prefab) as GameObject;
        }

        public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, float scale)
        {
            GameObject go = Spawn(prefab);
            go.transform.position = position;
            go.transform.rotation = rotation;
            go.transform.localScale = Vector3.one * scale;
            return go;
        }
    }
}
