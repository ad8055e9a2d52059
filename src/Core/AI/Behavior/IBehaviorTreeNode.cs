using GalsaNia.BW.Game.Core.AI.Intel;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.AI.Behavior
{
    /// <summary>
    /// A node is planned when it becomes active. A planned node that is not chosen reports its
    /// intent through Simulate rather than Act.
    /// </summary>
    public interface IBehaviorTreeNode
    {
        /// <summary>
        /// This method is called every tick to ask for the next <see cref="Order"/>. This method must not return <c>null</c>.
        /// </summary>
        /// <returns>The order to execute</returns>
        Order Act();

        /// <summary>
        /// Called when this node becomes the active one, this method should initialize necessary data (e.g. enumerate possible configurations) and prepare it for future execution
        /// </summary>
        void Plan();

        /// <summary>
        /// Called when another node is selected as evaluating best, so the intents of all planned (but discarded) nodes can be evaluated
        /// </summary>
        /// <param name="forecast">The result</param>
        void Simulate(Forecast forecast);

        /// <summary>
        /// A non-rated value which allows to properly sort <see cref="BehaviorSelectorNode"/>.
        /// </summary>
        float Rating { get; }

        /// <summary>
        /// A priority which will be allow to map groups of <see cref="BehaviorSelectorNode"/> to a priority group.
        /// </summary>
        int Priority { get; }
    }
}
