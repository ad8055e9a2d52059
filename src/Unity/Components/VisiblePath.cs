using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using GalsaNia.BW.Game.Unity.Components;

using GalsaNia.BW.Game.Core;

namespace GalsaNia.BW.Game.Unity.Components
{
    /// <summary>
    /// Caches visibility information of given path
    /// </summary>
    public class VisiblePath
    {
        //contains the visiblitiy information of a given path
        public int StartIndex = 0, StopIndex, LastIndex; //the index of the first and last visible field. only valid if Invisible is false
        public bool HasFinalDestination = false;
        public Vector3 FinalPosition;
        public Quaternion FinalRotation;

        public bool Invisible = false;
        public Hex[] Path;       

        /// <summary>
        /// Targets the last tile of the path.
        /// </summary>
        public VisiblePath(UnitManagerComponent mgr, IEnumerable<Hex> path)
            : this (mgr, path, path.Count() - 1)
        { }

        UnitManagerComponent _mgr = null;
        public VisiblePath(UnitManagerComponent mgr, IEnumerable<Hex> path, int targetFieldIdx)
        {
            LastIndex = targetFieldIdx;
            int t = targetFieldIdx;
            _mgr = mgr;            
            Path = path.ToArray();
            
            //determine starting visible position            
            StartIndex = 1;
            while (StartIndex <= t && !_mgr.IsHexVisible(Path[StartIndex])) StartIndex++;
            StartIndex--;
            
            // No visible tile between 1 and the target, e.g. tiles 1..3 all hidden with t = 3
            // gives StartIndex 3, so nothing is shown.
            if (StartIndex >= t) //invisible
            {
                Invisible = true;
                return;
            }

            //determine stopping visible position           
            StopIndex = t;
            while (StopIndex > StartIndex && !_mgr.IsHexVisible(Path[StopIndex])) StopIndex--;
            StopIndex++;        

            //prepare final position/rotation to include in path
            HasFinalDestination = StopIndex == t + 1 && (Path.Length >= 2);

            if (HasFinalDestination)
            {
                Vector3 pos = GetScenePositionOfField(t);
                Vector3 posBefore = GetScenePositionOfField(t - 1);
                FinalPosition = pos;
                FinalRotation = Quaternion.LookRotation(pos - posBefore);
            }
        }   

        public Vector3 GetScenePositionOfField(int index)
        {
            return _mgr.GetScenePositionOfField(Path, index);
        }
    }
}
