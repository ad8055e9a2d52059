using GalsaNia.BW.Game.Core.Units.Weapons;

namespace GalsaNia.BW.Game.Core.AI
{
    /// <summary>
    /// Estimated outcome of one possible attack, used by the AI for scoring.
    /// </summary>
    public struct AttackResult
    {
        public Weapon.DamageRange Damage;                // how much damage would be done
        public float Rating;                      // an aggregated value estimating how much this attack would help
        public bool IsFatal;
    }
}
