namespace GalsaNia.BW.Game.Core.Actions
{
  using GalsaNia.BW.Game.Core.Game;
  using GalsaNia.BW.Game.Core.Triggers;
  using GalsaNia.BW.Game.Core.Units;
  using Action = GalsaNia.BW.Game.Core.Triggers.Action;

  /// <summary>
  /// Action that removes a unit from the map.
  /// </summary>
  public class RemoveUnitFromMap : Action
  {
    /// <summary>
    /// The underlying unit manager.
    /// </summary>
    private UnitManager _units;

    /// <summary>
    /// The underlying map.
    /// </summary>
    private Map _map;

    /// <summary>
    /// Unit id or -1 for the unit in event context.
    /// </summary>
    /// <value>
    /// The unit id.
    /// </value>
    public int UnitId { get; set; }

    /// <summary>
    /// Registers with game.
    /// </summary>
    /// <param name="game">The game.</param>
    public override void RegisterWithGame(GameInstance game)
    {
      base.RegisterWithGame(game);

      // Execute depends on these references, so RegisterWithGame must run before any Execute.
      this._units = game.Units;
      this._map = game.Map;
    }

    /// <summary>
    /// Executes the this action..
    /// </summary>
    /// <param name="e">The <see cref="IEventContext"/> that can be used to retrieve data.</param>
    public override void Execute(IEventContext e)
    {
      Unit unit = null;
      // -1 means the unit stored under "unit" in the event context. Any other value is looked up
      // by id.
      if (this.UnitId == -1)
        unit = e.GetValue<Unit>("unit");
      else
        unit = this._units.GetUnitById(this.UnitId);

      // When no unit is found, nothing is removed and no change is broadcast.
      if (unit != null)
      {
        unit.RemoveFromMap();
        // Broadcast after the removal, so the change is published with the unit already gone.
        this._map.BroadcastChanges();
      }
    }

    /// <summary>
    /// Returns a <see cref="System.String" /> that represents this instance.
    /// </summary>
    /// <returns>
    /// A <see cref="System.String" /> that represents this instance.
    /// </returns>
    public override string ToString()
    {
      return string.Format("Remove Unit {0}", this.UnitId);
    }
  }

  /// <summary>
  /// Implements methods to allow for serializing and deserializing the <see cref="RemoveUnitFromMap"/> action.
  /// </summary>
  public class RemoveUnitFromMapActionLoader : Resources.Serialization.ILoader<Action>
  {
    /// <summary>
    /// Loads the specified source object and creates an instance.
    /// </summary>
    /// <param name="serializer">The serializer.</param>
    /// <returns>
    /// The instance.
    /// </returns>
    public Action Load(Resources.IGraphSerializer serializer)
    {
      // Any other type attribute yields null, which means this loader does not handle the node.
      if (serializer.GetAttribute("type", "") == "RemoveUnitFromMap")
      {
        return new RemoveUnitFromMap()
          {
            UnitId = serializer.GetAttribute<int>("unitid", -1)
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
    public bool Save(Action item, Resources.IGraphSerializer serializer)
    {
      var a = item as RemoveUnitFromMap;

      if (a != null)
      {
        serializer.SetAttribute("type", "RemoveUnitFromMap");
        // -1 is not written, and Load's default restores it, so a save and load round trip keeps
        // the value.
        if (a.UnitId != -1)
          serializer.SetAttribute("unitid", a.UnitId);
        return true;
      }

      // False means the item is not a RemoveUnitFromMap and nothing was written.
      return false;
    }

    /// <summary>
    /// Creates a new action.
    /// </summary>
    /// <returns>The new action.</returns>
    public Action CreateNew()
    {
      return new RemoveUnitFromMap();
    }

    /// <summary>
    /// Gets the action name.
    /// </summary>
    /// <value>
    /// The name.
    /// </value>
    public string Name
    {
      get { return "Remove Unit From Map"; }
    }
  }
}
