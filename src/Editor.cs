/*
 * Wraps an optional IUnityEditor so callers can mark objects dirty or create assets; each call
 * does nothing while UnityEditor is null.
 */
using System;
using UnityEngine;

namespace GalsaNia.BW.Game
{
    public class Editor
    {
        public IUnityEditor UnityEditor { get; set; }

        internal void SetDirty(UnityEngine.Object o)
        {
            if (UnityEditor != null) UnityEditor.SetDirty(o);
        }

        internal void CreateAsset(UnityEngine.Object o, string path)
        {
            if (UnityEditor != null) UnityEditor.CreateAsset(o, path);
        }
    }
}
