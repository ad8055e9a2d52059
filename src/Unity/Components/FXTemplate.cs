/*
 * ScriptableObject asset that pairs a name string with a prefab.
 */
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components
{
    class FXTemplate : ScriptableObject
    {
        public string Name;
        public GameObject Prefab;
        
    }
}
