/*
 * Describes randomised scatter seams: one random value picks a prefab and its scale, another its
 * rotation, and further values place it along and away from the edge within the configured ranges.
 */
using System;
using System.Linq;
using GalsaNia.BW.Game.Core;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.ScriptableObjects
{
    public class ScatterSeamTemplate : SeamTemplate
    {
        public ScatterSeamObjectTemplate[] Placables;
        public float                       MinTangentPlacement;
        public float                       MaxTangentPlacement;
        
        public float                       MinEdgeDistance;
        public float                       MaxEdgeDistance;

        /// <summary>
        /// Enables seams only at edges, where both specified connections exist.
        /// </summary>
        public int SegmentConnectionMask = 0;

        /// <summary>
        /// Depends on Approach!
        /// Approach Connection => One Instance in the middle of the edge.
        /// Approach Iterate => spawns Density instances spread over edge.
        /// </summary>
        public int Density = 1;
        
        public float VerticalOffset;

        public SeamObject GetSeamObject(float rnd, float rndRot)
        {
            var count = Placables.Count();
            // rnd is expected in [0,1]. With 4 placables, rnd 0.6 gives 2.4, so index 2 and remain
            // 0.4, which puts the scale at MinScale plus 0.4 of its range. rnd 1 is clamped to the
            // last index with remain 1 and the maximum scale. An empty array gives index -1 and
            // throws.
            var index = Math.Min(count - 1, (int) (rnd * count));
            var placable = Placables[index];
            var seamObject = CreateSeamObject(placable.Prefab);
            var remain = rnd * count - index;
            seamObject.Scale = placable.MinScale + (placable.MaxScale - placable.MinScale) * remain;
            seamObject.Rotation = placable.MinRotation + (placable.MaxRotation - placable.MinRotation) *
                                  rndRot;
            return seamObject;
        }

        /// <summary>
        /// Linear interpolation: rnd 0 gives the minimum and rnd 1 the maximum; TangentPlacement
        /// works the same way.
        /// </summary>
        public float EdgeDistance(float rnd)
        {
            return MinEdgeDistance + (MaxEdgeDistance - MinEdgeDistance) * rnd;
        }

        public float TangentPlacement(float rnd)
        {
            return MinTangentPlacement + (MaxTangentPlacement - MinTangentPlacement) * rnd;
        }


        [Serializable]
        public class ScatterSeamObjectTemplate
        {
            public GameObject Prefab;
            public float      MinScale;
            public float      MaxScale;
            public float      MinRotation;
            public float      MaxRotation;
        }

        internal bool SupportsEdge(SegmentConnection segmentConnection)
        {
            // A mask of 0 supports no edge; any bit the mask shares with the connection value
            // enables it.
            return (SegmentConnectionMask & (uint)segmentConnection) > 0;
        }
    }
}
