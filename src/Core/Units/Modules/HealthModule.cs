using System;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units.Modules.Interfaces;

namespace GalsaNia.BW.Game.Core.Units.Modules
{
    /// <summary>
    /// Hit points of a unit; at 0 the unit dies. Health is the share of the maximum left.
    /// </summary>
    public class HealthModule : Module, IGameProcessorListener, IGamestateListener
    {
        private bool _destroyed;

        public HealthModule(int maxHitpoints)
        {
            MaxHitpoints = maxHitpoints;
            Hitpoints = maxHitpoints;
        }

        public float Health
        {
            get { return MaxHitpoints > 0 ? (float)Hitpoints / MaxHitpoints : 0f; }
        }
        public int MaxHitpoints { get; set; }
        public int Hitpoints { get; set; }
        public event EventHandler<UnitEventArgs.PreviewAttackResultOrder> PreviewAttack;
        public event EventHandler<UnitEventArgs.HealTakenEventArgs> HealTaken;

        public override void Init(IModuleContainer moduleContainer)
        {
            base.Init(moduleContainer);
            Container.RegisterCallback<UnitEffectOrder>(ExecuteUnitEffectOrder);
        }

        public void ApplyDamage(Unit attacker, int damage)
        {
            if (Hitpoints <= 0) return;
            Hitpoints = Math.Max(0, Hitpoints - damage);
            // The unit dies once the hit has been shown: its destruction runs after the order at
            // hand, which may still need it (a shootback is asked of the target, and its view
            // plays the hit).
            if (Hitpoints == 0) Container.Unit.QueueUnitEffect("destruction", attacker);
        }

        /// <summary>
        /// Rounds the amount up and heals no further than the maximum.
        /// </summary>
        public void ApplyHeal(object heal)
        {
            if (Hitpoints <= 0) return;
            int amount = (int)Math.Ceiling(Convert.ToSingle(heal));
            int before = Hitpoints;
            Hitpoints = Math.Min(MaxHitpoints, Hitpoints + Math.Max(0, amount));
            if (Hitpoints > before && HealTaken != null)
                HealTaken(this, new UnitEventArgs.HealTakenEventArgs(Container.Unit, Hitpoints - before));
        }

        public void Destroy(object unit)
        {
            if (_destroyed) return;
            _destroyed = true;
            Hitpoints = 0;
            Container.Unit.Die(unit as IDamageSource);
        }

        /// <summary>
        /// "destruction" kills the unit (it leaves its wreck), "remove" takes it off the game.
        /// </summary>
        private bool ExecuteUnitEffectOrder(UnitEffectOrder order)
        {
            if (order.Effect == "destruction")
            {
                Destroy(order.TriggeringUnit ?? Container.Unit);
                return true;
            }
            if (order.Effect == "remove")
            {
                Container.Unit.Manager.Remove(Container.Unit);
                return true;
            }
            return false;
        }

        public void TurnStarted(Player player, bool isRestart)
        {
            if (isRestart || player == null || player.Team != Container.Unit.Team) return;
            float selfheal = Container.Unit.Properties.Get("selfheal");
            if (selfheal > 0) ApplyHeal(selfheal * MaxHitpoints);
        }

        public void TurnEnded(Player player)
        {
        }

        public void LoadGameState(IGraphSerializer unitNode)
        {
            IGraphSerializer health = unitNode.GetChildNode("health");
            if (health != null) Hitpoints = health.GetAttribute<int>("hitpoints", MaxHitpoints);
        }

        public void SaveGameState(IGraphSerializer unitNode)
        {
            if (Hitpoints != MaxHitpoints) unitNode.CreateChildNode("health").SetAttribute("hitpoints", Hitpoints);
        }
    }
}
