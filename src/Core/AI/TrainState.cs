using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.AI {
    /// <summary>
    /// Mapping of weapon-ids to HexSegments for deferred processing. 
    /// Only one segment per facing per weapon!
    /// </summary>
    public class TrainState : Dictionary<int, HexSegment> {
        /// <summary>
        /// Public field, so it can be reassigned after construction.
        /// </summary>
        public Hex MoveTarget = null;

        public TrainState(Hex moveTarget) {
            MoveTarget = moveTarget;
        }

        public override string ToString() {
            string res = MoveTarget + " -> ";
            // Entries print as weapon id and segment in dictionary order, which is not guaranteed
            // stable.
            foreach (var k in this) {
                res += k.Key + ":" + k.Value + " ";
            }
            return res;
        }
    }
}
