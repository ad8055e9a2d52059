/*
 * Subscribes to the variables manager's change event and fires when the variable named Variable
 * changes. If Value is set, it fires only when the new value is that integer. The name and the new
 * value are passed as "variable" and "value".
 */
using GalsaNia.BW.Game.Core.EventArguments;
using GalsaNia.BW.Game.Core.Game;

namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    /// <summary>
    /// Fires when the variable changes; with a Value other than -1 only when it changes to that
    /// value.
    /// </summary>
    public class VariableChangedTriggerEvent : TriggerEvent
    {
        private VariablesManager _variables;

        public string Variable { get; set; }
        public int Value { get; set; }

        public VariableChangedTriggerEvent()
        {
            Value = -1;
        }

        public override void RegisterWithGame(GameInstance game)
        {
            _variables = game.Variables;
            _variables.OnValueChanged += OnValueChanged;
        }

        public override void UnregisterFromGame()
        {
            if (_variables == null)
                return;
            _variables.OnValueChanged -= OnValueChanged;
            _variables = null;
        }

        private void OnValueChanged(object sender, VariableEventArgs e)
        {
            // Names are compared ordinally and case-sensitively.
            if (e.name != Variable)
                return;
            // Example: with Value 3 it fires when the new value is the boxed int 3, but not for 4
            // or for a boxed long 3. With -1 it fires on every change, so a required value of -1
            // cannot be expressed.
            if (Value != -1 && !(e.value is int && (int)e.value == Value))
                return;
            OnTriggered(new ItemEventArgs<IEventContext>(new EventContext("variable", e.name, "value", e.value)));
        }

        public override string ToString()
        {
            return string.Format("Variable {0} changed", Variable);
        }
    }
}
