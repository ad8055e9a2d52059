using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.AI
{
    public class Squad
    {
        public Squad(PlayerPerspective persp) { throw new NotImplementedException(); }

        public enum SquadMission {
            DefendSquadPosition,
            AvoidCombat,
            PatrolPath,
            SearchAndDestroy
        }
        public enum SquadState {
            Active,
            WakeOnAttack
        }

        public virtual string Type { get; set; }
        public Hex OperationAreaRefPoint { get; set; }
        public SquadMission Mission { get; set; }
        public SquadState State { get; set; }
        public string Name { get; set; }
        public GalsaNia.BW.Game.Core.AI.Intel.TargetAcquisition Targets { get; set; }

        public virtual void BeginAct() { throw new NotImplementedException(); }

        public virtual bool Act() { throw new NotImplementedException(); }

        public virtual void Invalidate() { throw new NotImplementedException(); }

        public void UpdateTargets() { throw new NotImplementedException(); }

        public void Disband() { throw new NotImplementedException(); }

        public void Add(UnitAgent unitAi) { throw new NotImplementedException(); }

        public IEnumerable<UnitAgent> Members { get; set; }
        public IEnumerable<UnitAgent> PriorityOrderedMembers { get; set; }
        public AiPerspective Perspective { get; set; }
        public Hex SquadPosition { get; set; }
        public GalsaNia.BW.Game.Core.Layers.FieldValueLayer OperationArea { get; set; }
        public GalsaNia.BW.Game.Core.Layers.FieldValueLayer Distribution { get; set; }
        public IDictionary<string, float> Properties { get; set; }
        public int CombatRadius { get; set; }

        protected Orders.UpgradeOrder UpgradeUnits() { throw new NotImplementedException(); }

        protected void QueueOrder(Orders.Order order) { throw new NotImplementedException(); }

        protected void RebuildOperationArea(Hex primTar, IEnumerable<FieldValue> route) { throw new NotImplementedException(); }

        public void Remove(UnitAgent unitAgent) { throw new NotImplementedException(); }
    }
}
