/*
 * Defines the AddVariable trigger action and the loader that maps it to a node with "type",
 * "variable" and "value" attributes. RegisterWithGame has to run before Execute, because Execute
 * reads and writes through the variable manager saved there.
 */
using System;
using System.Linq;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Triggers;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Filter;
using Action = GalsaNia.BW.Game.Core.Triggers.Action;

namespace GalsaNia.BW.Game.Core.Actions
{

    /// <summary>
    /// Adds Value to an int variable; a variable not set yet starts at 0.
    /// </summary>
    public class AddVariable : Action
    {
        private VariablesManager _variables;

        public string VariableName { get; set; }
        public int Value { get; set; }

        public override void RegisterWithGame(GameInstance game)
        {
            base.RegisterWithGame(game);
            _variables = game.Variables;
        }

        public override void Execute(IEventContext e)
        {
            // A name that GetNames does not list counts as 0, so an unset variable with Value 3
            // ends at 3, and a variable at 4 with Value -1 ends at 3.
            int current = _variables.GetNames().Contains(VariableName) ? _variables.GetValue<int>(VariableName) : 0;
            _variables.SetValue(VariableName, current + Value);
        }

        public override string ToString()
        {
            // The placeholders are used out of order, so Value comes first in the text:
            // VariableName "gold" with Value 5 reads "Add 5 to variable gold".
            return string.Format("Add {1} to variable {0}", VariableName, Value);
        }
    }

    public class AddVariableActionLoader : ILoader<Action>
    {
        private const string TypeKey = "AddVariable";

        public string Name
        {
            get { return "Add to a variable"; }
        }

        public Action CreateNew()
        {
            return new AddVariable();
        }

        public Action Load(IGraphSerializer serializer)
        {
            // Nodes of other types belong to other loaders.
            if (serializer.GetAttribute("type", "") != TypeKey)
                return null;
            // A missing "value" becomes 1, so such a node adds one. A missing variable name
            // becomes empty.
            return new AddVariable
            {
                VariableName = serializer.GetAttribute("variable", ""),
                Value = serializer.GetAttribute<int>("value", 1)
            };
        }

        public bool Save(Action item, IGraphSerializer serializer)
        {
            var action = item as AddVariable;
            if (action == null)
                return false;
            serializer.SetAttribute("type", TypeKey);
            serializer.SetAttribute("variable", action.VariableName);
            serializer.SetAttribute("value", action.Value);
            return true;
        }
    }
}
