namespace GalsaNia.BW.Game.Core.Actions
{
    using GalsaNia.BW.Game.Core.Resources.Serialization;
    using GalsaNia.BW.Game.Core.Triggers;
    using GalsaNia.BW.Game.Core.Units;
    using Action = GalsaNia.BW.Game.Core.Triggers.Action;

    /// <summary>
    /// Used to change the amount stored in a resource.
    /// </summary>
    public class UnitResource : Action
    {
        /// <summary>
        /// Which resource to change.
        /// </summary>
        public string ResourceType { get; set; }

        /// <summary>
        /// Amount to change by.
        /// </summary>
        public int Amount { get; set; }

        /// <summary>
        /// Whether to remove the map object (e.g. monster mound) after changing the amount.
        /// </summary>
        public bool RemoveOnExecute { get; set; }

        /// <summary>
        /// Perform action.
        /// </summary>
        /// <param name="context"></param>
        public override void Execute(IEventContext context)
        {
            // The trigger context must supply the target under the key "unit".
            Unit unit = context.GetValue<Unit>("unit");
            // Units that store no resources are left as they are.
            if (unit.Resources != null)
            {
                // The map object is removed only when RemoveOnExecute is set and ChangeAmount
                // returns more than zero.
                var changed = unit.Resources.ChangeAmount(this.ResourceType, this.Amount);
                if (this.RemoveOnExecute && 0 < changed)
                {
                    RemoveMapObject removeMapObject = new RemoveMapObject();
                    removeMapObject.Execute(context);
                }
            }
        }

        public override string ToString()
        {
            return string.Format("Change Amount of {0} to {1}", ResourceType, Amount);
        }
    }
}
