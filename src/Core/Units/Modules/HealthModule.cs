using System;

namespace GalsaNia.BW.Game.Core.Units.Modules
{
    public class HealthModule : Module
    {
        public float Health { get; set; }
        public int MaxHitpoints { get; set; }
        public int Hitpoints { get; set; }
        public event EventHandler<UnitEventArgs.PreviewAttackResultOrder> PreviewAttack;
        public event EventHandler<UnitEventArgs.HealTakenEventArgs> HealTaken;

        public void ApplyDamage(Unit attacker, int damage) { throw new NotImplementedException(); }

        public void ApplyHeal(object v) { throw new NotImplementedException(); }

        public void Destroy(object unit) { throw new NotImplementedException(); }
    }
}
