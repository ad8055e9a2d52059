namespace GalsaNia.BW.Game.Core.Units.Properties
{
    /// <summary>
    /// A property modification that an aura applies to the named value.
    /// </summary>
    public class AuraPropertyMod : PropertyMod
    {
        public AuraPropertyMod(string valueName, PropertyMod propertyMod) : base(propertyMod.Operation, propertyMod.Value)
        {
            ValueName = valueName;
        }

        public string ValueName { get; set; }
    }
}
