/*
 * A trigger action that replaces one action type with another on the context's unit, through that
 * unit's first ActionModule.
 */
using System.Linq;
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Triggers;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using Action = GalsaNia.BW.Game.Core.Triggers.Action;

namespace GalsaNia.BW.Game.Core.Actions
{
    public class ChangeUnitAction : Action
    {
        public ActionType To { get; set; }

        public ActionType From { get; set; }

        public ChangeUnitAction()
        {
        }

        /// <summary>
        /// Takes the unit from the context key "unit". A unit without an ActionModule is left
        /// unchanged and no error is raised.
        /// </summary>
        public override void Execute(IEventContext context)
        {
            var unit = context.GetValue<Unit>("unit");
            var module = unit.Modules.FindFirst<ActionModule>();

            if(module != null)
            {
                module.ChangeAction(From, To);
            }
        }

        public override string ToString()
        {
            return string.Format("Change Unit Action from \"{0}\" to \"{1}\"", From, To);
        }
    }
}
