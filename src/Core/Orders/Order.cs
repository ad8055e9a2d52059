using System;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Orders
{
    public abstract class Order
    {
        private IOrderExecuter _executer;

        /// <summary>
        /// Empty form, used when rebuilding saved orders.
        /// </summary>
        protected Order()
        {
        }

        protected Order(IOrderExecuter executer)
        {
            _executer = executer;
        }

        /// <summary>
        /// The unit that executes the order; null when a player executes it.
        /// </summary>
        public Units.Unit Executer
        {
            get { return _executer as Units.Unit; }
            set { _executer = value; }
        }

        public int Hash { get; set; }
        public int Id { get; set; }
        public int TurnId { get; set; }
        public bool Pending { get; set; }

        public virtual void Serialize(IGraphSerializer orderNode) { throw new NotImplementedException(); }

        public virtual void Deserialize(IGraphSerializer orderNode) { throw new NotImplementedException(); }

        public void Dispatch(ObjectRegistry executionContext) { throw new NotImplementedException(); }

        public bool Execute(ObjectRegistry executionContext) { throw new NotImplementedException(); }

        public void QueueSuborder(Order o) { throw new NotImplementedException(); }
    }
}
