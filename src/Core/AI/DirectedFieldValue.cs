/*
 * Pairs a float value with a hex and segment direction through public fields.
 */
namespace GalsaNia.BW.Game.Core.AI {
    public class DirectedFieldValue {
        public float Value;
        public Hex Field;
        public SegmentDirection Dir;

        public DirectedFieldValue() {

        }
        
    }
}
