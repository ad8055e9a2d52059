using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.I18n;

namespace GalsaNia.BW.Game.Core.Missions
{
    /// <summary>
    /// A goal of one team; it is fulfilled once its state is Success.
    /// </summary>
    public abstract class MissionTarget
    {
        private MissionState _state;

        public int Team { get; set; }
        public bool IsPrimary { get; set; }

        public bool Fullfilled
        {
            get { return State == MissionState.Success; }
        }

        public enum MissionState {
            Success,
            Started
        }

        /// <summary>
        /// The goal's progress changed while its state stayed.
        /// </summary>
        public event EventHandler Changed;

        public event EventHandler StateChanged;

        /// <summary>
        /// Keeps the processor and unit manager for the subclasses; overrides call this first.
        /// </summary>
        public virtual void Init(Game.GameProcessor processor, Units.UnitManager units)
        {
            _processor = processor;
            _unitManager = units;
        }

        public virtual void Reset()
        {
            State = MissionState.Started;
        }

        public virtual void Deinit() { }

        /// <summary>
        /// The translated text token, or the target's name when it has none.
        /// </summary>
        public virtual string GetStatusText(I18n.Translator translator)
        {
            if (string.IsNullOrEmpty(TextToken))
                return Name;
            return translator.Translate(TextToken);
        }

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

        public string GetStatusText(Translator translator, KeyValuePair<string, string>[] parameters)
        {
            return translator.Translate(TextToken, parameters);
        }

        /// <summary>
        /// Setting a new state raises StateChanged; setting the same state again does nothing.
        /// </summary>
        public MissionState State
        {
            get { return _state; }
            set
            {
                if (_state == value)
                    return;
                _state = value;
                var handler = StateChanged;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }
    }
}
