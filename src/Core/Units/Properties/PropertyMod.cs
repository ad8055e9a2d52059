namespace GalsaNia.BW.Game.Core.Units.Properties
{
    public class PropertyMod
    {
        public PropertyMod(PropertyModifierOperation operation, float value) { }
        protected PropertyMod() { }
    }
}
