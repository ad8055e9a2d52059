using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Orders
{
    public abstract class Order
    {
        private IOrderExecuter _executer;
        private string _executerId;
        private bool _pending;
        private readonly Queue<Order> _suborders = new Queue<Order>();
        private Order _currentSuborder;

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

        /// <summary>
        /// True while the order itself or a suborder queued to it is still running.
        /// </summary>
        public bool Pending
        {
            get { return _pending || _currentSuborder != null || _suborders.Count > 0; }
            set { _pending = value; }
        }

        public virtual void Serialize(IGraphSerializer orderNode)
        {
            if (_executer != null) orderNode.SetAttribute("executer", _executer.UniqueID);
            orderNode.SetAttribute("id", Id);
            orderNode.SetAttribute("turn", TurnId);
            orderNode.SetAttribute("hash", Hash);
        }

        public virtual void Deserialize(IGraphSerializer orderNode)
        {
            _executerId = orderNode.GetAttribute("executer", null);
            Id = orderNode.GetAttribute<int>("id", 0);
            TurnId = orderNode.GetAttribute<int>("turn", 0);
            Hash = orderNode.GetAttribute<int>("hash", 0);
        }

        /// <summary>
        /// Runs the suborders one after another once the order's own part is done.
        /// </summary>
        public void Dispatch(ObjectRegistry executionContext)
        {
            if (_pending) return;
            while (true)
            {
                if (_currentSuborder != null)
                {
                    if (_currentSuborder.Pending) _currentSuborder.Dispatch(executionContext);
                    if (_currentSuborder.Pending) return;
                    _currentSuborder = null;
                }
                if (_suborders.Count == 0) return;
                _currentSuborder = _suborders.Dequeue();
                _currentSuborder.Execute(executionContext);
            }
        }

        /// <summary>
        /// Hands the order to its executer; a rebuilt order finds it by its id in the registry.
        /// </summary>
        public virtual bool Execute(ObjectRegistry executionContext)
        {
            if (_executer == null && _executerId != null)
                _executer = executionContext.Find<IOrderExecuter>(_executerId);
            if (_executer == null) return false;
            return _executer.ExecuteOrder(this);
        }

        public void QueueSuborder(Order o)
        {
            _suborders.Enqueue(o);
        }

        protected static void SerializeUnit(IGraphSerializer orderNode, string name, Units.Unit unit)
        {
            if (unit != null) orderNode.SetAttribute(name, unit.UniqueID);
        }

        protected static void SerializeHex(IGraphSerializer orderNode, string name, Hex hex)
        {
            if (hex == null) return;
            IGraphSerializer hexNode = orderNode.CreateChildNode(name);
            hexNode.SetAttribute("x", hex.X);
            hexNode.SetAttribute("y", hex.Y);
        }

        protected static Hex DeserializeHex(IGraphSerializer hexNode)
        {
            if (hexNode == null) return null;
            return new Hex(hexNode.GetAttribute<int>("x", 0), hexNode.GetAttribute<int>("y", 0));
        }

        /// <summary>
        /// A unit named in a rebuilt order, looked up when the order runs.
        /// </summary>
        protected static Units.Unit ResolveUnit(Units.Unit unit, string id, ObjectRegistry executionContext)
        {
            if (unit != null || string.IsNullOrEmpty(id)) return unit;
            return executionContext.Find<Units.Unit>(id);
        }
    }
}
