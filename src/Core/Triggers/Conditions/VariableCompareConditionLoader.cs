/*
 * Reads and writes VariableCompareCondition objects as serializer attributes, recognised by a type
 * attribute of CompareVariable. Other nodes make Load return null and other conditions make Save
 * return false, so a collection of loaders can move on to its next loader.
 */
using System;

using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;

namespace GalsaNia.BW.Game.Core.Triggers.Conditions
{
    public class VariableCompareConditionLoader : ILoader<Condition>
    {
        #region ILoader<Condition> Members

        public Condition Load(IGraphSerializer serializer)
        {
            // A missing type attribute reads as an empty string, so the node is simply not
            // claimed.
            if ("CompareVariable" == serializer.GetAttribute<string>("type",""))
            {
                VariableCompareCondition cond = new VariableCompareCondition();                
                cond.VariableName = serializer.GetAttribute<string>("variable", "");
                // A missing operator attribute defaults to Equal, and text that Enum.Parse cannot
                // map to a CompareOperator makes it throw.
                cond.Operator = (VariableCompareCondition.CompareOperator)Enum.Parse(typeof(VariableCompareCondition.CompareOperator), serializer.GetAttribute<string>("operator", VariableCompareCondition.CompareOperator.Equal.ToString()));
                // A missing value attribute gives 0, and a missing variable attribute gives an
                // empty name.
                cond.Value = serializer.GetAttribute<int>("value", 0);
                return cond;
            }
            else
                return null;


        }

        public bool Save(Condition item, IGraphSerializer serializer)
        {
            VariableCompareCondition condition = item as VariableCompareCondition;
            if (condition != null)
            {
                serializer.SetAttribute("type", "CompareVariable");
                serializer.SetAttribute("variable", condition.VariableName);
                serializer.SetAttribute("operator", condition.Operator);
                serializer.SetAttribute("value", condition.Value);
                return true;
            }
            return false;
            
        }
        public Condition CreateNew()
        {
            return new VariableCompareCondition();
        }
        /// <summary>
        /// LoaderCollection.CreateNew matches this Name to build an empty condition.
        /// </summary>
        public string Name { get { return "Compare Variable"; } }

        #endregion
    }
}
