/*
 * A single change to a number. Unit applies SET as replacement, ADD as a sum, and any other
 * operation as multiplication by Value.
 */
namespace GalsaNia.BW.Game.Core.Units.Properties
{
    public class PropertyMod
    {
        public PropertyMod(PropertyModifierOperation operation, float value)
        {
            Operation = operation;
            Value = value;
        }

        protected PropertyMod()
        {
        }

        public PropertyModifierOperation Operation { get; set; }
        public float Value { get; set; }
    }
}
