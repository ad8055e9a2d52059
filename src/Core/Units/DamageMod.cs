using System;

namespace GalsaNia.BW.Game.Core.Units
{
    public class DamageMod
    {
        public DamageMod(Unit defender) { throw new NotImplementedException(); }

        public DamageMod(Unit attacker, float attackModifier, Unit defender) { throw new NotImplementedException(); }

        public float BlockModifier { get; set; }

        public Weapons.Weapon.DamageRange Modify(Weapons.Weapon.DamageRange baseValue) { throw new NotImplementedException(); }

        public float Modify(float baseValue) { throw new NotImplementedException(); }
    }
}
