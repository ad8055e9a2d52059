/*
 * Keeps named game variables as boxed values in a dictionary and raises OnValueChanged when a name
 * that already exists gets a new value; the first assignment of a name adds it silently. Serialize
 * writes each entry as a variable node with its name, runtime type and value. Deserialize clears
 * the store and rebuilds every entry from those nodes through SetValue, so loading itself raises
 * no change events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Core.Game
{
    public class VariableEventArgs : EventArgs
    {
        public string name;
        public object oldValue, value;
        public VariableEventArgs(string name, object oldValue, object value)
        {
            this.name = name;
            this.oldValue = oldValue;
            this.value = value;
        }
    }
    
    public class VariablesManager
    {
        public event EventHandler<VariableEventArgs> OnValueChanged
        {
            add { OnValueChangedInvoker += value; }
            remove { OnValueChangedInvoker -= value; }
        }
        private EventHandler<VariableEventArgs> OnValueChangedInvoker;
        

        private readonly IDictionary<string,object> _values;
        
        /// <summary>
        /// Throws KeyNotFoundException for an unknown name and InvalidCastException when the stored
        /// value isn't a T.
        /// </summary>
        public T GetValue<T>(string name)
        {
            return (T) _values[name];
        }
        public void SetValue(string name, object value)
        {
            // value must not be null, since its ToString result is logged before the store
            // changes.
            Logger.Log("Setting " + name + " to " + value.ToString(), LogLevel.Log);

            // The event carries the replaced value: setting "gold" from 10 to 15 reports oldValue
            // 10 and value 15, and setting the same value again still fires.
            if (!_values.ContainsKey(name)) _values.Add(name, value);
            else
            {
                object oldValue = _values[name];
                _values[name] = value;
                if (OnValueChangedInvoker != null) OnValueChangedInvoker(this, new VariableEventArgs(name, oldValue, value));
            }
            
        }

        public IEnumerable<string> GetNames()
        {
            return _values.Keys;
        }
        public VariablesManager()
        {
            _values = new Dictionary<string, object>();
        }

        internal void Serialize(IGraphSerializer variablesNode)
        {
            foreach (string name in _values.Keys)
            {
                IGraphSerializer variableNode = variablesNode.CreateChildNode("variable");
                variableNode.SetAttribute("name", name);
                var value = _values[name];
                variableNode.SetAttribute("type", value.GetType());
                variableNode.SetAttribute("value", value);
            }
        }

        internal void Deserialize(IGraphSerializer variablesNode)
        {
            // Existing values are dropped even when the node is null, which leaves an empty store.
            Clear();
            if (variablesNode != null)
            {
                foreach (
                    IGraphSerializer variableNode in
                        variablesNode.GetChildNodes("variable"))
                {
                    LoadVariable(variableNode);
                }
            }
        }

        private void LoadVariable(IGraphSerializer variableNode)
        {
            string name = variableNode.GetAttribute("name", "");
            string typeText = variableNode.GetAttribute("type", "");
            Type type = Type.GetType(typeText);
            string valueText = variableNode.GetAttribute("value", "");

            object value = null;
            // Enum types end up parsed with Enum.Parse, which takes a member name or its numeric
            // text; other types go through Convert.ChangeType, so the text "42" with type
            // System.Int32 yields 42.
            if(type.IsEnum)
            {
                int intValue;
                bool success = Int32.TryParse(valueText, out intValue);
                if(success)
                    value = Enum.ToObject(type, intValue);
                value = Enum.Parse(type, valueText);
            }
            else
                value = Convert.ChangeType(valueText, type);


            if (value != null)
                SetValue(name, value);
        }
        public void Clear()
        {
            _values.Clear();
        }
    }
}
