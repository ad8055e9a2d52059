#region

using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Utils;

#endregion

namespace GalsaNia.BW.Game.Core.Orders
{
    /// <summary>
    /// Dispatcher for orders. Keeps a queue of orders and executes them one after another,
    /// waiting for pending orders to terminate.
    /// </summary>
    /// <version>1.0</version>
    public class OrderDispatcher
    {

        /// <summary>
        /// Seconds to wait before polling a pending order again.
        /// </summary>
        public const float PENDING_ORDER_MARGIN = 0.6f;

        #region events

        public event EventHandler<OrderEventArgs> OnOrderDispatched
        {
            add { OnOrderDispatchedInvoker += value; }
            remove { OnOrderDispatchedInvoker -= value; }
        }

        private event EventHandler<OrderEventArgs> OnOrderDispatchedInvoker;

        public event EventHandler<OrderEventArgs> OnOrderDequeued
        {
            add { OnOrderDequeuedInvoker += value; }
            remove { OnOrderDequeuedInvoker -= value; }
        }

        private event EventHandler<OrderEventArgs> OnOrderDequeuedInvoker;

        #endregion

        ObjectRegistry _executionContext;
        private int _nextOrderId = 0;
        private readonly Queue<Order> _orderQueue = new Queue<Order>();
        private Order _currentOrder = null;
        private float _delayCountDown = 0;

        /// <summary>
        /// create a new OrderDispatcher with an ExecutionContext
        /// </summary>
        /// <param name="executionContext">ExecutionContext for the creation of the Order Dispatcher.</param>
        /// <version>1.0</version>
        public OrderDispatcher(ObjectRegistry executionContext)
        {
            _executionContext = executionContext;
        }

        public int NextOrderId
        {
            get { return _nextOrderId; }
            set { _nextOrderId = value; }
        }

        /// <summary>
        /// Dispatches the next order in the queue. The call returns when no further order could be immediately dispatched, 
        /// i.e. when the next polling is delayed. 
        /// If there is a pending order waiting to be completed, the OrderDispatcher will immediately return.
        /// </summary>
        /// <param name="deltaTime">Time passed since last dispatch.</param>
        /// <version>1.1</version>
        public void Dispatch(float deltaTime)
        {
            // The countdown can go negative; any non-positive value allows dispatch.
            _delayCountDown -= deltaTime;
            if (_delayCountDown > 0)
                return;

            // Runs non-pending orders back to back within one call, and stops at the first pending
            // order or an empty queue.
            while (true)
            {
                // A pending order is given another chance to finish before the checks below.
                if (_currentOrder != null)
                    if (_currentOrder.Pending)
                        _currentOrder.Dispatch(_executionContext);
                if (_currentOrder != null)
                    if (!_currentOrder.Pending)
                        _currentOrder = null;

                if (_currentOrder != null)
                {
                    Logger.Log("Pending Order Margin applied!", LogLevel.Log);
                    _delayCountDown = PENDING_ORDER_MARGIN;
                    return;
                }

                if (_orderQueue.Count == 0)
                    return;

                _currentOrder = _orderQueue.Dequeue();
                if (OnOrderDequeuedInvoker != null)
                    OnOrderDequeuedInvoker(this, new OrderEventArgs(_currentOrder, true));
                if (_currentOrder == null)
                    continue;

                bool result = _currentOrder.Execute(_executionContext);
                if (OnOrderDispatchedInvoker != null)
                    OnOrderDispatchedInvoker(this, new OrderEventArgs(_currentOrder, result));

                // Null check is needed because a handler of the events above may call Reset, which
                // clears the current order.
                if (_currentOrder != null)
                    if (_currentOrder.Pending)
                        _delayCountDown = PENDING_ORDER_MARGIN;
            }
        }

        public void QueueSuborder(Order o)
        {
            if (_currentOrder == null)
                throw new Exception("Cannot queue suborders if no order is pending");

            _currentOrder.QueueSuborder(o);
        }

        /// <summary>
        /// Queue the order, replaces the OrderId of the order. OrderIds must be ascending by 1
        /// </summary>
        /// <param name="o">The Order to queue</param>
        /// <version>1.1</version>
        public void Queue(Order o)
        {
            // Orders with id 0 or below are always accepted and renumbered. Positive ids must
            // match the expected next id, e.g. 5 when 5 is next.
            if (o.Id > 0 && o.Id != _nextOrderId)
                throw new Exception("Order with ID '" + o.Id + " received where ID '" + _nextOrderId + "' was expected!");

            o.Id = _nextOrderId++;
            _orderQueue.Enqueue(o);
        }

        /// <summary>
        /// Drops queued and pending orders without running them.
        /// </summary>
        public void Reset(int nextOrderId)
        {
            _nextOrderId = nextOrderId;
            _currentOrder = null;
            _orderQueue.Clear();
        }

        /// <summary>
        /// Is isEmpty
        /// </summary>
        /// <version>1.0</version>
        public bool IsEmpty
        {
            get
            {
                return (_orderQueue.Count == 0) && (_currentOrder == null || !_currentOrder.Pending);
            }
        }
    }
}
