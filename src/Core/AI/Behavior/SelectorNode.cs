namespace GalsaNia.BW.Game.Core.AI.Behavior
{
  using System.Collections.Generic;
  using System.Linq;
  using Intel;
  using Orders;

  /// <summary>
  /// Composite node with multiple children. The child chosen by the selection method is used to decide the action of this node.
  /// </summary>
  public class SelectorNode : IBehaviorTreeNode
  {
    /// <summary>
    /// Different methods to use in order to determine the node to select.
    /// </summary>
    public enum SelectionMethod
    {
      /// <summary>
      /// Selects the first child with a priority above 0.
      /// </summary>
      FirstValid,

      /// <summary>
      /// Selects the node with the highest priority. If priorities are equal, the node with the highest rating will be selected.
      /// </summary>
      PriorityThenRating,

      /// <summary>
      /// Selects the node with the highest rating.
      /// </summary>
      Rating,

      /// <summary>
      /// Tries the children in list order: the same as FirstValid.
      /// </summary>
      InSequence = FirstValid,

      /// <summary>
      /// Weighs all children against each other: the same as PriorityThenRating.
      /// </summary>
      InParallel = PriorityThenRating
    }

    /// <summary>
    /// Method to use in order to determine the node to select.
    /// </summary>
    private SelectionMethod _selectionMethod;

    /// <summary>
    /// The child nodes.
    /// </summary>
    private List<IBehaviorTreeNode> _childNodes;

    /// <summary>
    /// Initializes a new instance of the <see cref="SelectorNode" /> class.
    /// </summary>
    /// <param name="method">The method to use in order to determine the node to select.</param>
    /// <param name="children">The child nodes.</param>
    public SelectorNode(SelectionMethod method, params IBehaviorTreeNode[] children)
    {
      this._selectionMethod = method;
      // Copies the params array, so later changes to the caller's array do not affect this node.
      this._childNodes = new List<IBehaviorTreeNode>(children);
    }

    /// <summary>
    /// Gets the rating of this node. When the node is a composite node, the rating gets calculated according to the child nodes.
    /// </summary>
    /// <value>
    /// The rating.
    /// </value>
    public float Rating
    {
      get
      {
        // Rating and Priority run the selection again on every read, so they follow the children's
        // current state. They give 0 when nothing is selected.
        var node = this.Select(this._selectionMethod);
        if (node != null)
          return node.Rating;
        else
          return 0;
      }
    }

    /// <summary>
    /// Gets the priority of the behavior. Intended as assessment, in how the behavior should be performed and an indication of criticallity.
    /// </summary>
    /// <value>
    /// The priority.
    /// </value>
    public int Priority
    {
      get
      {
        var node = this.Select(this._selectionMethod);
        if (node != null)
          return node.Priority;
        else
          return 0;
      }
    }

    /// <summary>
    /// Selects the node to evaluate.
    /// </summary>
    /// <param name="method">The method to use in order to determine the node to select.</param>
    /// <returns>The selected node, otherwise <c>null</c> when no node could be selected.</returns>
    private IBehaviorTreeNode Select(SelectionMethod method)
    {
      // FirstValid takes the first child, in list order, whose priority is above 0.
      // PriorityThenRating always returns a child when any exist, even one with priority 0 or
      // below. Rating takes the highest-rated child among those with priority above 0. Sorting is
      // stable, so ties keep list order. An empty list gives null.
      if (method == SelectionMethod.FirstValid)
        return this._childNodes.FirstOrDefault(node => node.Priority > 0);
      else if (method == SelectionMethod.PriorityThenRating)
        return this._childNodes.OrderByDescending(node => node.Priority).ThenByDescending(node => node.Rating).FirstOrDefault();
      else if (method == SelectionMethod.Rating)
        return this._childNodes.OrderByDescending(node => node.Rating).FirstOrDefault(node => node.Priority > 0);
      else
        return null;
    }

    /// <summary>
    /// Analyzes the node to set the priority and determines what needs to be done. Can be called multiple times with different state, the implementation must be able to handle this.
    /// </summary>
    public void Plan()
    {
      // FirstValid stops after the first child whose priority becomes positive, and later children
      // are not planned. Every child before it was planned and found non-positive, so Select lands
      // on that child. Other methods plan every child.
      foreach (var node in this._childNodes)
      {
        node.Plan();
        // Effectively a return
        if (this._selectionMethod == SelectionMethod.FirstValid && node.Priority > 0)
        {
          break;
        }
      }
    }

    /// <summary>
    /// Does what the node needs to do and returns an order when this node requests actions.
    /// </summary>
    /// <returns>The new order or null</returns>
    public Order Act()
    {
      // Uses the same selection as Rating and Priority. When nothing is selected, no order is
      // issued.
      var selectedNode = this.Select(this._selectionMethod);
      if (selectedNode == null)
        return null;

      return selectedNode.Act();
    }

    /// <summary>
    /// Simulates the specified forecast. This can be used for many different reasons (e.g.: to plan workers jobs) and will be scoped by the passed forecast object.
    /// </summary>
    /// <param name="forecast">The forecast.</param>
    public void Simulate(Forecast forecast)
    {
      // Only the selected child contributes to the forecast.
      var selectedNode = this.Select(this._selectionMethod);
      if (selectedNode != null)
        selectedNode.Simulate(forecast);
    }
  }
}
