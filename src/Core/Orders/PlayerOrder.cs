/*
 * An order telling an executer to end or begin a turn. It saves and loads itself through a graph
 * serializer by adding one child node that holds the action, on top of whatever the base order
 * writes.
 */
using System;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Orders
{
    public class PlayerOrder : Order
    {
        public enum ActionType
        {
            EndTurn,
            BeginTurn
        }

        public ActionType Action;

        public PlayerOrder()
        {
        }

        public PlayerOrder(IOrderExecuter executer, ActionType action)
            : base(executer)
        {
            Action = action;
        }

        public override void Serialize(IGraphSerializer orderNode)
        {
            base.Serialize(orderNode);
            // Deserialize reads back this child node name, so both names must change together or
            // loading fails.
            IGraphSerializer actionNode = orderNode.CreateChildNode("targetunit");
            actionNode.SetAttribute("action", Action);
        }

        public override void Deserialize(IGraphSerializer orderNode)
        {
            base.Deserialize(orderNode);
            IGraphSerializer actionNode = orderNode.GetChildNode("targetunit");
            // Enum.Parse turns the stored text back into the enum, e.g. "EndTurn" gives
            // ActionType.EndTurn; a missing attribute falls back to null, which Enum.Parse rejects
            // with an exception.
            Action = (ActionType)Enum.Parse(typeof(ActionType), actionNode.GetAttribute<string>("action", null));
        }
    }
}
