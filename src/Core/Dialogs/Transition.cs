/*
 * A selectable dialog choice with an Id, display Text, a target node name and actions run when
 * taken, which Reset makes active again.
 */
using System;
using GalsaNia.BW.Game.Core.Actions;

namespace GalsaNia.BW.Game.Core.Dialogs
{
    public class Transition
    {
        public int Id { get; set; }
        public bool Active { get; set; }
        public String Text { get; set; }

        public String TargetNode { get; set; }

        public ActionCollection Actions { get; set; }

        public void Reset()
        {
            Active = true;
        }
    }
}
