using System;

namespace GalsaNia.BW.Game.Core.Input.Touch
{
    public class MoveUnitInputMode : BaseInputMode
    {
        public MoveUnitInputMode(Units.Unit unit, GalsaNia.BW.Game.Core.Units.UnitManager units, Map map) : base(map) { throw new NotImplementedException(); }
    }
}
