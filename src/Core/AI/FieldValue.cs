namespace GalsaNia.BW.Game.Core.AI
{
    public class FieldValue
    {
        public FieldValue(Hex hexPosition, float value) { }

        public Hex Field { get; set; }
        public float Value { get; set; }
        public FieldValue() { }
    }
}
