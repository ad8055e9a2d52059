/*
 * A trigger condition that reads an integer game variable by name and compares it with a fixed
 * Value using the chosen operator. RegisterWithGame must run before Evaluate, because it stores
 * the game's variable manager, which Evaluate reads from.
 */
using GalsaNia.BW.Game.Core.Game;

namespace GalsaNia.BW.Game.Core.Triggers.Conditions
{
    public class VariableCompareCondition : Condition
    {
        VariablesManager _variables;
        public enum CompareOperator { LessThan,LessOrEqual,Equal,GreaterOrEqual,Greater,NotEqual};
        public string VariableName { get; set; }
        public CompareOperator Operator { get; set; }
        public int Value{ get; set; }

        public override void RegisterWithGame(GalsaNia.BW.Game.Core.Game.GameInstance game)
        {
            base.RegisterWithGame(game);
            _variables = game.Variables;
        }

        public override bool Evaluate(IEventContext iEventContext)
        {
            // The variable is the left operand, so LessThan means variable < Value.
            int variable = _variables.GetValue<int>(VariableName);
            int target = Value;
            // An Operator outside the six listed cases leaves the result false.
            bool result = false;
            switch (Operator)
            {
                case CompareOperator.LessThan:
                    // For example, a variable holding 3 with Value 5 gives true here, and false
                    // under GreaterOrEqual.
                    result = variable < target;
                    break;
                case CompareOperator.LessOrEqual:
                    result = variable <= target;
                    break;
                case CompareOperator.Equal:
                    result = variable == target;
                    break;
                case CompareOperator.GreaterOrEqual:
                    result = variable >= target;
                    break;
                case CompareOperator.Greater:
                    result = variable > target;
                    break;
                case CompareOperator.NotEqual:
                    result = variable != target;
                    break;
            }

            return result;
        }
    }
}
