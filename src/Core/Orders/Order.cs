using System;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Orders
{
    public abstract class Order
    {
        protected Order(IOrderExecuter executer) { }

        public Units.Unit Executer { get; set; }
        public int Hash { get; set; }
        public int Id { get; set; }
        public int TurnId { get; set; }
        public bool Pending { get; set; }

        public virtual void Serialize(Resources.IGraphSerializer orderNode) { }

        public virtual void Deserialize(Resources.IGraphSerializer orderNode) { }

        public void Dispatch(ObjectRegistry executionContext) { throw new NotImplementedException(); }

        public bool Execute(ObjectRegistry executionContext) { throw new NotImplementedException(); }

        public void QueueSuborder(Order o) { throw new NotImplementedException(); }
        protected Order() { }
    }
}
