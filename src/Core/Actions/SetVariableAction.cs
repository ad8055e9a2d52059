namespace GalsaNia.BW.Game.Core.Actions
{
  using Game;
  using GalsaNia.BW.Game.Core.Resources;
  using GalsaNia.BW.Game.Core.Triggers;
  using GalsaNia.BW.Game.Core.Units;
  using GalsaNia.BW.Game.Core.Resources.Serialization;
  using Action = GalsaNia.BW.Game.Core.Triggers.Action;

  /// <summary>
  /// An action that sets a variable on variable manager.
  /// </summary>
  public class SetVariable : Action
  {
    /// <summary>
    /// The variables manager.
    /// </summary>
    private VariablesManager _variables;

    /// <summary>
    /// Registers the action with a game instance.
    /// </summary>
    /// <param name="game">The game.</param>
    public override void RegisterWithGame(Game.GameInstance game)
    {
      base.RegisterWithGame(game);

      // Execute depends on this reference, so RegisterWithGame must run before any Execute.
      this._variables = game.Variables;
    }

    /// <summary>
    /// Executes this action.
    /// </summary>
    /// <param name="e">The <see cref="IEventContext"/>, that can be used to retrieve additional data.</param>
    public override void Execute(IEventContext e)
    {
      var value = this.Value;
      // The stored Value is written as is. Nothing is read from the event context.
      this._variables.SetValue(this.VariableName, value);
    }

    /// <summary>
    /// Gets or sets the name of the variable.
    /// </summary>
    /// <value>
    /// The name of the variable.
    /// </value>
    public string VariableName { get; set; }

    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    /// <value>
    /// The value.
    /// </value>
    public int Value { get; set; }

    /// <summary>
    /// Returns a <see cref="System.String" /> that represents this instance.
    /// </summary>
    /// <returns>
    /// A <see cref="System.String" /> that represents this instance.
    /// </returns>
    public override string ToString()
    {
      return string.Format("Set Variable {0} to value {1}", this.VariableName, this.Value);
    }
  }

  /// <summary>
  /// Implements methods to allow for serializing and deserializing a <see cref="SetVariable"/> action.
  /// </summary>
  public class SetVariableActionLoader : ILoader<Action>
  {
    /// <summary>
    /// Loads the specified source object and creates an instance.
    /// </summary>
    /// <param name="serializer">The serializer.</param>
    /// <returns>
    /// The instance.
    /// </returns>
    public Action Load(IGraphSerializer serializer)
    {
      // A missing value attribute loads as 1. A SetVariable from CreateNew starts at 0 instead, so
      // the two paths differ.
      var valueOfOne = 1;
      if (serializer.GetAttribute("type", "") == "SetVariable")
      {
        return new SetVariable()
          {
            VariableName = serializer.GetAttribute("variable", ""),
            Value = serializer.GetAttribute<int>("value", valueOfOne)
          };
      }

      return null;
    }

    /// <summary>
    /// Saves the specified item into the target object.
    /// </summary>
    /// <param name="item">The instance.</param>
    /// <param name="serializer">The serializer.</param>
    /// <returns>
    /// A boolean indicating whether the save could be performed.
    /// </returns>
    public bool Save(Action item, IGraphSerializer serializer)
    {
      var a = item as SetVariable;

      if (a != null)
      {
        // Writes the same type marker that Load checks, so saved nodes are picked up again by this
        // loader.
        serializer.SetAttribute("type", "SetVariable");
        serializer.SetAttribute("variable", a.VariableName);
        // Value is always written, so Load's default of 1 applies only to nodes that lack the
        // attribute.
        serializer.SetAttribute("value", a.Value);
        return true;
      }

      // False means the item is not a SetVariable and nothing was written.
      return false;
    }

    /// <summary>
    /// Creates a new action.
    /// </summary>
    /// <returns>The new action.</returns>
    public Action CreateNew()
    {
      // The new action has a null name and a value of 0 until configured.
      return new SetVariable();
    }

    /// <summary>
    /// Gets the action name.
    /// </summary>
    /// <value>
    /// The name.
    /// </value>
    public string Name
    {
      get { return "Set Variable"; }
    }
  }
}
