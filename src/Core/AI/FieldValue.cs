/*
 * Holds one hex paired with a float value, as produced by distance field computations.
 */
namespace GalsaNia.BW.Game.Core.AI
{
    public class FieldValue
    {
        public FieldValue(Hex hexPosition, float value)
        {
            Field = hexPosition;
            Value = value;
        }

        public FieldValue()
        {
        }

        public Hex Field { get; set; }
        public float Value { get; set; }
    }
}
