/*
 * Two plain data holders for AI choices: an attack option pairs a target with the results dealt
 * and taken, and an interact option pairs a target with a tool.
 */
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Utils;
using GalsaNia.BW.Game.Core.Units.Weapons;
namespace GalsaNia.BW.Game.Core.AI
{
    public class AttackOption
    {
        public Unit Target;
        public AttackResult Dealt;
        public AttackResult Taken;
    }

    public class InteractOption
    {
        public Unit Target;
        public Tool Device;
        public InteractOption(Unit otherUnit, Tool tool)
        {
            this.Target = otherUnit;
            this.Device = tool;
        }
    }
}
