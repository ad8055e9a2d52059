namespace GalsaNia.BW.Game.Core.AI.Intel
{
  using System.Collections.Generic;
  using Units;
  using System;

  /// <summary>
  /// Save state, to determine the impact of a combat.
  /// </summary>
  public class EnemyState
  {
    /// <summary>
    /// The current hitpoints.
    /// </summary>
    public int Hitpoints;

    /// <summary>
    /// The current shootbacks.
    /// </summary>
    public int Shootbacks;

    /// <summary>
    /// Any of the incoming attacks would be fatal.
    /// </summary>
    public bool IsFatal;

    /// <summary>
    /// The incoming damage.
    /// </summary>
    public Units.Weapons.Weapon.DamageRange IncomingDamage;

    /// <summary>
    /// The number of attacks on this enemy unit.
    /// </summary>
    public int NumberOfAttacks;

    /// <summary>
    /// The number of counter attacks.
    /// </summary>
    public int NumberOfCounterAttacks;

    /// <summary>
    /// The attackers.
    /// </summary>
    public List<Unit> Attackers = new List<Unit>();

    /// <summary>
    /// Initializes a new instance of the <see cref="EnemyState"/> class.
    /// </summary>
    /// <param name="hitPoints">The hit points.</param>
    /// <param name="shootbacks">The shootbacks.</param>
    public EnemyState(int hitPoints, int shootbacks)
    {
      this.Hitpoints = hitPoints;
      this.Shootbacks = shootbacks;
    }

    /// <summary>
    /// Gets the remaining shootbacks.
    /// </summary>
    public int RemainingShootbacks
    {
      // InflictDamage never lets NumberOfCounterAttacks exceed Shootbacks, so this is not negative
      // while Shootbacks is not negative.
      get { return this.Shootbacks - this.NumberOfCounterAttacks; }
    }

    /// <summary>
    /// Gets the max remaining hitpoints.
    /// </summary>
    public int MaxRemainingHitpoints
    {
      // Uses the minimum incoming damage, so this is the most hit points the target can keep. For
      // example, 20 hit points with 7.5 minimum damage gives ceil(12.5) = 13. Any fatal attack
      // forces 0.
      get { return this.IsFatal ? 0 : (int)Math.Ceiling(this.Hitpoints - this.IncomingDamage.Min); }
    }

    /// <summary>
    /// Inflicts the damage on the enemy.
    /// </summary>
    /// <param name="attacker">The attacker.</param>
    /// <param name="attackOption">The attack option.</param>
    public void InflictDamage(Unit attacker, AttackOption attackOption)
    {
      // The same attacker is added once per attack, so the list can hold duplicates.
      this.Attackers.Add(attacker);

      this.NumberOfAttacks++;
      // A counter attack is counted only when the attacker expects to take damage and shootbacks
      // remain.
      if (attackOption.Taken.Damage.Avg > 0 && this.Shootbacks > this.NumberOfCounterAttacks)
        this.NumberOfCounterAttacks++;

      // One fatal option marks the whole state fatal. Nothing resets it.
      if (attackOption.Dealt.IsFatal)
        this.IsFatal = true;

      // Min and max are summed separately to give the range of total damage. For example, 3–5 plus
      // 4–6 gives 7–11.
      this.IncomingDamage.Min += attackOption.Dealt.Damage.Min;
      this.IncomingDamage.Max += attackOption.Dealt.Damage.Max;
    }
  }
}
