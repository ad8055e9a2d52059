/*
 * Builds seam objects for a hex edge or corner from the prefab that matches the connection type,
 * at scale 1 and rotated to the direction.
 */
using System;
using System.Linq;
using GalsaNia.BW.Game.Core;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.ScriptableObjects
{
    public class ModularSeamTemplate : SeamTemplate
    {
        public ModularSeamObjectTemplate[] Placables;

        public SeamObject GetSeamObject(SegmentDirection dir, SegmentConnection type)
        {
            // First throws if no entry has the requested type; terminals need an entry of type
            // Terminal.
            var template   = Placables.First(entry => entry.Type == type);
            var seamObject = CreateSeamObject(template.Prefab);
            seamObject.Scale    = 1;
            seamObject.Rotation = AngleOf(dir);
            return seamObject;
        }

        public SeamObject GetTerminalObject(CornerDirection dir)
        {
            var template   = Placables.First(entry => entry.Type == SegmentConnection.Terminal);
            var seamObject = CreateSeamObject(template.Prefab);
            seamObject.Scale    = 1;
            seamObject.Rotation = AngleOf(dir);
            return seamObject;
        }

        /// <summary>
        /// Edge directions are 60° apart starting at -180, so direction 3 gives 0.
        /// </summary>
        public float AngleOf(SegmentDirection dir)
        {
            return -180 + (int)dir * 60;
        }

        public float AngleOf(CornerDirection dir)
        {
            // Corners sit 30° before the matching edge: corner 0 gives -210, corner 1 gives -150.
            return -210 + (int)dir * 60;
        }

        [Serializable]
        public class ModularSeamObjectTemplate
        {
            public SegmentConnection Type;
            public GameObject        Prefab;
        }
    }
}
