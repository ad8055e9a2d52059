/*
 * Holds the answer to whether something can be loaded, along with a reason when it cannot.
 */
using GalsaNia.BW.Game.Core.Units.Weapons;

namespace GalsaNia.BW.Game.Core.Units.Modules
{
    public class CanLoadResult
    {
        public bool Possible { get; set; }
        public CannotLoadReason Reason { get; set; }
        /// <summary>
        /// Sets Reason to None, for success or for a refusal with no stated cause.
        /// </summary>
        public CanLoadResult(bool possible)
        {
            this.Possible = possible;
            this.Reason = CannotLoadReason.None;
        }

        public CanLoadResult(bool possible, CannotLoadReason reason)
        {
            this.Possible = possible;
            this.Reason = reason;
        }
    }
}
