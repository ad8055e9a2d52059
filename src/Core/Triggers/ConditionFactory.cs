using System;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Triggers
{
    public static class ConditionFactory
    {
        public static Condition FromXml(IGraphSerializer conditionNode) { throw new NotImplementedException(); }

        public static void Save(Condition condition, IGraphSerializer xmlCondition) { throw new NotImplementedException(); }
    }
}
