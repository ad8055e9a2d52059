using UnityEngine;

namespace GalsaNia.BW.Game.Unity.ScriptableObjects
{
    /// <summary>
    /// Asset describing one placeable map object: its prefab, display name and icons.
    /// </summary>
    public class MapObjectTemplate : ScriptableObject
    {
        public GameObject GameObject;

        public string Name;

        //The perspective icon to show for this item
        public Texture Icon;

        //Perspective icon for when the object is about to be placed into the map
        //so the player can see where he's going to place it
        public Texture HoveringIcon;

        //The atlas packing tag for this item
        public string PackingTag;
    }
}
