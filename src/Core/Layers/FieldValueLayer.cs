using System;

namespace GalsaNia.BW.Game.Core.Layers
{
    public class FieldValueLayer
    {
        public bool Empty { get; set; }

        public void Add(Hex field, int value) { throw new NotImplementedException(); }

        public void Clear() { throw new NotImplementedException(); }

        public float GetValue(Hex hex, float cRAZY_HIGH_VALUE) { throw new NotImplementedException(); }
    }
}
