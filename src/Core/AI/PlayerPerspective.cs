namespace GalsaNia.BW.Game.Core.AI
{
  using System.Collections.Generic;
  using System.Linq;
  using Actions;
  using Intel;
  using Layers;
  using MapObjects;
  using Orders;
  using Units;

  /// <summary>
  /// Representation of the player from an AI perspective, providing guidance on how to interact with the environment.
  /// </summary>
  public class PlayerPerspective : AiPerspective
  {
    /// <summary>
    /// The team of this player.
    /// </summary>
    private readonly int _team;

    /// <summary>
    /// Initializes a new instance of the <see cref="PlayerPerspective"/> class.
    /// </summary>
    /// <param name="context">The context game.</param>
    /// <param name="team"></param>
    public PlayerPerspective(Game.GameInstance context, int team)
      : base(context)
    {
      this._team = team;
    }

    /// <summary>
    /// Gets the team of this player.
    /// </summary>
    public int Team
    {
      get { return this._team; }
    }

    /// <summary>
    /// Gets a value indicating whether any units are busy.
    /// </summary>
    public bool AnyUnitsBusy
    {
      get
      {
        return this.Game.Units.AnyUnitsBusy;
      }
    }

    /// <summary>
    /// Does the end turn.
    /// </summary>
    public void DoEndTurn()
    {
      // Order matters: the end-turn order is queued before the begin-turn order, so a new turn is
      // requested right after this one ends.
      this.QueueOrder(new PlayerOrder(this.Game.Processor, PlayerOrder.ActionType.EndTurn));
      this.QueueOrder(new PlayerOrder(this.Game.Processor, PlayerOrder.ActionType.BeginTurn));
    }

    /// <summary>
    /// Gets all boons of the map.
    /// </summary>
    public IEnumerable<Boon> Boons
    {
      get
      {
        foreach (var mapObject in this.Game.MapObjects.GetMapObjects())
        {
          // Objects without enter actions are skipped before the visibility check.
          if (mapObject.Template.EnterActions == null)
          {
            continue;
          }

          // Only objects on hexes visible to this team are reported, so the AI does not learn
          // about unseen objects.
          if (!this.Game.Map.Visibility.GetLayer(this._team).IsVisible(mapObject.Position))
          {
            continue;
          }

          // Only HealUnit actions become boons. One object with several heal actions yields
          // several boons.
          foreach (var action in mapObject.CombinedEnterActions.OfType<HealUnit>())
          {
            yield return new HealBoon(mapObject.Position, action);
          }
        }
      }
    }

    /// <summary>
    /// Gets all visible enemy units.
    /// </summary>
    public IEnumerable<Unit> Enemies
    {
      get
      {
        foreach (var unit in this.Game.Units.GetUnitsOnMap())
        {
          if (!unit.IsEnemy(this._team)) continue;
          if (unit.IsHidden) continue;
          // A unit must pass three checks to count: it is an enemy, it is not hidden, and its hex
          // is visible to this team.
          if (!this.Game.Map.Visibility.GetLayer(this._team).IsVisible(unit.Placement.Position)) continue;
          yield return unit;
        }
      }
    }

    /// <summary>
    /// Computes the distance field.
    /// </summary>
    /// <param name="centerHex">The center hex.</param>
    /// <param name="costProvider">The cost provider.</param>
    /// <returns>
    /// The distance field.
    /// </returns>
    public IEnumerable<FieldValue> ComputeDistanceField(Hex centerHex, INavNodeCostProvider costProvider)
    {
      var nodes = Game.Map.Nav.CalculateDistanceField(new List<Hex>(new[] { centerHex }), costProvider, null);
      foreach (var navNode in nodes)
      {
        // Nodes without a Previous link are skipped, so only hexes reached from another node are
        // returned.
        if (navNode.Previous != null)
        {
          // Converts path cost to a number of moves. For example, CostSoFar 25 with CostOfMoving
          // 10 gives 2.5. The float cast keeps the fraction.
          yield return new FieldValue(navNode.HexPosition, ((float)navNode.CostSoFar) / costProvider.CostOfMoving);
        }
      }
      yield break;
    }
  }
}
