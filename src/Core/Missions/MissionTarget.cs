using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.I18n;

namespace GalsaNia.BW.Game.Core.Missions
{
    public abstract class MissionTarget
    {
        public int Team { get; set; }
        public bool IsPrimary { get; set; }
        public bool Fullfilled { get; set; }

        public enum MissionState {
            Started,
            Success
        }

        public event EventHandler Changed;

        /// <summary>
        /// Keeps the processor and unit manager for the subclasses; overrides call this first.
        /// </summary>
        public virtual void Init(Game.GameProcessor processor, Units.UnitManager units)
        {
            _processor = processor;
            _unitManager = units;
        }

        public virtual void Reset() { throw new NotImplementedException(); }

        public virtual void Deinit() { }

        public virtual string GetStatusText(I18n.Translator translator) { throw new NotImplementedException(); }

        public bool IsWinningCondition { get; set; }

        protected GalsaNia.BW.Game.Core.Units.UnitManager _unitManager;

        public string TextToken { get; set; }
        public string Name { get; set; }

        protected GalsaNia.BW.Game.Core.Game.GameProcessor _processor;

        protected void FireChangedEvent()
        {
            var handler = Changed;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public string GetStatusText(Translator translator, KeyValuePair<string, string>[] parameters) { throw new NotImplementedException(); }

        public MissionState State { get; set; }
    }
}
