namespace GalsaNia.BW.Game.Core.Units.Properties
{
    public class AuraPropertyMod : PropertyMod
    {
        public AuraPropertyMod(string valueName, PropertyMod propertyMod) { }
    }
}
