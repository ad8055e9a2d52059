using System;

namespace GalsaNia.BW.Game.Core.Units
{
    public class UnitSkill : IUnitSkill
    {
        public UnitSkill(string title, string text, string icon, bool v, Func<Orders.Order> useSkill) { }

        public string Title => throw new NotImplementedException();

        public string Text => throw new NotImplementedException();

        public string Icon => throw new NotImplementedException();

        public bool Passive => throw new NotImplementedException();

        public Orders.Order Execute() { throw new NotImplementedException(); }
    }
}
