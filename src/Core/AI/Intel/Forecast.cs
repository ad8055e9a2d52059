namespace GalsaNia.BW.Game.Core.AI.Intel
{
  using System.Collections.Generic;
  using System.Diagnostics.Contracts;
  using Units;
  using Units.Modules;

  /// <summary>
  /// Class that records attack impact on units.
  /// </summary>
  public class Forecast
  {
    /// <summary>
    /// Damages on units.
    /// </summary>
    private Dictionary<Unit, EnemyState> _damageOnUnits = new Dictionary<Unit, EnemyState>();

    /// <summary>
    /// Gets the units that are affected by an attack.
    /// </summary>
    public IEnumerable<Unit> AttackedEnemies
    {
      get
      {
        // Returns the live key collection. Adding attacks while enumerating it throws.
        return this._damageOnUnits.Keys;
      }
    }

    /// <summary>
    /// Determines whether this instance has details about the specified enemy unit.
    /// </summary>
    /// <param name="enemy">The enemy unit.</param>
    /// <returns>
    ///   <c>true</c> if this instance has details about the specified enemy unit; otherwise, <c>false</c>.
    /// </returns>
    public bool HasDetails(Unit enemy)
    {
      return this._damageOnUnits.ContainsKey(enemy);
    }

    /// <summary>
    /// Gets the details of an enemy unit.
    /// </summary>
    /// <param name="enemy">The enemy unit.</param>
    /// <returns>Tha details of the enemy unit..</returns>
    public EnemyState GetDetails(Unit enemy)
    {
      if (this._damageOnUnits.ContainsKey(enemy))
      {
        return this._damageOnUnits[enemy];
      }

      // EnemyState is a class, so an unknown enemy yields null. Check HasDetails first.
      return default(EnemyState);
    }

    /// <summary>
    /// Adds an attack option to this forecast.
    /// </summary>
    /// <param name="attacker">The attacker.</param>
    /// <param name="attackOption">The attack option.</param>
    public void Add(Unit attacker, AttackOption attackOption)
    {
      // The first attack on a target records its current hit points and shootbacks. Later attacks
      // accumulate on that record, not on fresh values.
      if (!this._damageOnUnits.ContainsKey(attackOption.Target))
      {
        // Both modules are read from the target. The target must have a HealthModule.
        var targetHealth = attackOption.Target.Modules.FindFirst<HealthModule>();
        var targetInteract = attackOption.Target.Modules.FindFirst<InteractModule>();

        // A target without an InteractModule counts as having no shootbacks, so it never counts a
        // counter attack.
        var shootbacks = targetInteract != null ? targetInteract.CurrentShootbacks : 0;
        this._damageOnUnits[attackOption.Target] = new EnemyState(targetHealth.Hitpoints, shootbacks);
      }

      this._damageOnUnits[attackOption.Target].InflictDamage(attacker, attackOption);
    }
  }
}
