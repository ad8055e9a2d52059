namespace GalsaNia.BW.Game.Core.Layers
{
    /// <summary>
    /// Path-finding rules. Validate checks that three consecutive hexes share a coordinate system,
    /// and the first hex may be invalid. GetNodeEntryCost returns -1 to forbid entering a hex.
    /// </summary>
    public interface INavNodeCostProvider
    {
        /// <summary>
        /// Determines if the current node's last <paramref name="last"/>, <paramref name="current"/> and next Node <paramref name="next"/> belong to a common coordinate system.
        /// </summary>
        /// <param name="last">The previous navigation node. This may be invalid (<c>Hex.IsValid == false</c>) if this is the first hex in the list.</param>
        /// <param name="current">The current node.</param>
        /// <param name="next">The next node.</param>
        /// <returns>
        ///   <c>true</c> if all nodes (supposed those are valid) are in a common coordinate system, <c>false</c> otherwise.</returns>
        bool Validate(Hex last, Hex current, Hex next);

        /// <summary>
        /// The cost of one full move, to turn a path cost into a number of moves.
        /// </summary>
        int CostOfMoving { get { return 1; } }

        /// <summary>
        /// Determines if the path should continue, if this is possible.
        /// </summary>
        /// <param name="nextHex">Points to the current vertex.</param>
        /// <param name="combinedCost">Accumulated cost to enter this node</param>
        /// <param name="fromHex">Where we came from</param>
        /// <returns><c>-1</c> if we can't (in that case, do not register this as a vertex), otherwise the path cost for the accumulated costs</returns>
	    int GetNodeEntryCost(Hex nextHex, int combinedCost, Hex fromHex);
    }
}
