/*
 * Holds the result of an interaction check: whether it is possible, a reason value, and optionally
 * the tool it concerns.
 */
namespace GalsaNia.BW.Game.Core.Units.Modules
{
    public class CanInteractResult
    {
        /// <summary>
        /// This overload leaves Tool null.
        /// </summary>
        public CanInteractResult(bool possible, CannotInteractReason reason)
        {
            Possible = possible;
            Reason = reason;
        }

        public CanInteractResult(bool possible, CannotInteractReason reason, Weapons.Tool tool)
        {
            Possible = possible;
            Reason = reason;
            Tool = tool;
        }

        /// <summary>
        /// Every property stays settable after construction.
        /// </summary>
        public bool Possible { get; set; }
        public GalsaNia.BW.Game.Core.Units.Weapons.Tool Tool { get; set; }
        public CannotInteractReason Reason { get; set; }
    }
}
