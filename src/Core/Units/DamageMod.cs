using System;

namespace GalsaNia.BW.Game.Core.Units
{
    /// <summary>
    /// Scales a weapon's damage by the attacker's health share and attack power and by what the
    /// defender's armour (a fraction, 1 blocks all) lets through.
    /// </summary>
    public class DamageMod
    {
        private readonly float _attack;
        private readonly float _armor;

        public DamageMod(Unit defender)
        {
            _attack = 1f;
            _armor = defender.Properties.Get("armor");
            BlockModifier = 1f;
        }

        public DamageMod(Unit attacker, float attackModifier, Unit defender)
        {
            _attack = attackModifier * attacker.Properties.Get("attackpower");
            _armor = defender.Properties.Get("armor");
            BlockModifier = 1f;
        }

        public float BlockModifier { get; set; }

        public Weapons.Weapon.DamageRange Modify(Weapons.Weapon.DamageRange baseValue)
        {
            return new Weapons.Weapon.DamageRange(Modify(baseValue.Min), Modify(baseValue.Max));
        }

        public float Modify(float baseValue)
        {
            return baseValue * _attack * Math.Max(0f, 1f - _armor) * BlockModifier;
        }
    }
}
