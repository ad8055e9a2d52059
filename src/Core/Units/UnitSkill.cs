using System;

namespace GalsaNia.BW.Game.Core.Units
{
    public class UnitSkill : IUnitSkill
    {
        private readonly Func<Orders.Order> _useSkill;

        public UnitSkill(string title, string text, string icon, bool passive, Func<Orders.Order> useSkill)
        {
            Title = title;
            Text = text;
            Icon = icon;
            Passive = passive;
            _useSkill = useSkill;
        }

        public string Title { get; private set; }

        public string Text { get; private set; }

        public string Icon { get; private set; }

        public bool Passive { get; private set; }

        /// <summary>
        /// Builds the order that uses the skill; null for a passive skill without one.
        /// </summary>
        public Orders.Order Execute()
        {
            return _useSkill != null ? _useSkill() : null;
        }
    }
}
