using System;
using GalsaNia.BW.Game.Core.EventArguments;

namespace GalsaNia.BW.Game.Core.Layers
{
    /// <summary>
    /// A trigger field per hex, whose events fire when a unit enters or leaves it, and a Global
    /// field that fires for every hex.
    /// </summary>
    public class TriggerLayer : HexMap<TriggerField>
    {
        public TriggerLayer(Game.GameProcessor processor)
        {
            Global = new TriggerField();
        }

        public TriggerField Global { get; set; }

        /// <summary>
        /// A field was discovered; the index is the discovering team.
        /// </summary>
        public event EventHandler<IndexedItemEventArgs<Hex>> FieldDiscovered;

        /// <summary>
        /// Every hex gets a fresh trigger field, so listeners of the old size are dropped.
        /// </summary>
        public override void SetSize(int width, int height)
        {
            base.SetSize(width, height);
            for (int i = 0; i < _rawData.Length; i++)
                _rawData[i] = new TriggerField();
        }

        public void FireFieldDiscovered(Hex field, int team)
        {
            if (FieldDiscovered != null)
                FieldDiscovered(this, new IndexedItemEventArgs<Hex>(team, field));
        }

        internal void FireUnitEntered(Units.Unit unit, Hex field)
        {
            var e = new UnitFieldEventArgs { Unit = unit, Field = field };
            TriggerField trigger = this[field];
            if (trigger != null)
                trigger.FireUnitEntered(this, e);
            Global.FireUnitEntered(this, e);
        }

        internal void FireUnitLeft(Units.Unit unit, Hex field)
        {
            var e = new UnitFieldEventArgs { Unit = unit, Field = field };
            TriggerField trigger = this[field];
            if (trigger != null)
                trigger.FireUnitLeft(this, e);
            Global.FireUnitLeft(this, e);
        }
    }
}
