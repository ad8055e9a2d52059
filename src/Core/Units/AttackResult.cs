/*
 * Describes one attack between two units and computes its damage through a DamageMod built from
 * the attacker, the modifier and the defender. Determine rolls a random base value within
 * DamageRange only once, applies the mod, rounds up and caches the result. MinDamage and MaxDamage
 * give the modified ends of the range as fractions of the defender's maximum hit points.
 */
using System;
using GalsaNia.BW.Game.Core.Units.Weapons;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Core.Units
{
    public class AttackResult
    {
        private int _defenerMaxHP;
        public Unit Attacker { get; set; }
        public Unit Defender { get; set; }
        public Hex AttackPosition { get; set; }
        public Hex DefendPosition { get; set; }
        public Weapon.DamageRange DamageRange { get; set; }
        public bool Determined { get; private set; }
        public int Damage { get; set; }
        public bool Possible { get; set; }
        public Weapon Weapon { get; set; }

        private DamageMod _damageMod = null;
        public AttackResult(Unit attacker, float attackModifier, Unit defender)
        {
            Attacker = attacker;
            AttackPosition = attacker.Placement.Position;
            Defender = defender;
            DefendPosition = defender.Placement.Position;
            Determined = false;
            _damageMod = Attacker != null ? new DamageMod(Attacker, attackModifier, Defender) : new DamageMod(Defender);
            // Read once here, so later changes to the defender's maximum hit points do not change
            // the fractions.
            _defenerMaxHP = Defender.Modules.FindFirst<Modules.HealthModule>().MaxHitpoints;
        }

        public int Determine(IRandomSource rnd)
        {
            // Later calls return the cached Damage even if DamageRange or rnd differ.
            if (!Determined)
            {
                Determined = true;
                float baseDmg = (float)rnd.NextDouble(DamageRange.Min, DamageRange.Max);
                // Rounding up makes any fraction count, so a modified 12.1 becomes 13.
                Damage = (int)Math.Ceiling(CalculateDamage(baseDmg));
            }
            return Damage;
        }

        public float MinDamage
        {
            // A modified minimum of 25 against 100 maximum hit points gives 0.25.
            get { return CalculateDamage(DamageRange.Min) / _defenerMaxHP; }
        }
        public float MaxDamage
        {
            get { return CalculateDamage(DamageRange.Max) / _defenerMaxHP; }
        }

        private float CalculateDamage(float weaponDamage)
        {
            return _damageMod.Modify(weaponDamage);
        }
    }
}
