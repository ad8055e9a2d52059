using GalsaNia.BW.Game.Core.Orders;

namespace GalsaNia.BW.Game.Core.Units
{
    /// <summary>
    /// Title, Text and Icon are for display only. Execute returns the Order that the skill issues.
    /// </summary>
    public interface IUnitSkill
    {
        /// <summary>
        /// A title for the skill [proposal]
        /// </summary>
        string Title { get; }

        /// <summary>
        /// A description of the skill [proposal]
        /// </summary>
        string Text { get; }

        /// <summary>
        /// An icon for this skill [proposal]
        /// </summary>
        string Icon { get; }

        bool Passive { get; }

        Order Execute();
    }
}
