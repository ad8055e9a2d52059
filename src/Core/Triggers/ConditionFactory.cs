using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Triggers.Conditions;

namespace GalsaNia.BW.Game.Core.Triggers
{
    /// <summary>
    /// Reads and writes a trigger's condition through the condition loaders.
    /// </summary>
    public static class ConditionFactory
    {
        private static readonly LoaderCollection<Condition> _loaders = CreateLoaders();

        private static LoaderCollection<Condition> CreateLoaders()
        {
            var loaders = new LoaderCollection<Condition>();
            loaders.AddLoader(new VariableCompareConditionLoader());
            return loaders;
        }

        /// <summary>
        /// A trigger without a condition node has no condition.
        /// </summary>
        public static Condition FromXml(IGraphSerializer conditionNode)
        {
            if (conditionNode == null)
                return null;
            return _loaders.Load(conditionNode);
        }

        public static void Save(Condition condition, IGraphSerializer xmlCondition)
        {
            _loaders.Save(condition, xmlCondition);
        }
    }
}
