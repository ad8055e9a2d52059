/*
 * A floating text element that takes text and a color and can be spawned at an anchor relative to
 * a transform.
 */
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Behaviours
{
    public interface IFloatingText
    {
        void SpawnAt(Transform transform, Vector3 anchor);
        void Init(string p, Color color);
        void Awake();
    }
}
