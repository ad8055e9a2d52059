/*
 * Tracks a mission goal for a named integer game variable against TargetNumber and reports
 * progress. Init registers a handler on the global variable store that fires the changed event
 * only for this variable's name. Deinit removes that handler, so the two must be called in pairs
 * to avoid stale or doubled notifications. Status text shows the current and target values, either
 * as fixed English or through the translator.
 */
using System.Collections.Generic;

using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.I18n;
using GalsaNia.BW.Game.Core.Units;

namespace GalsaNia.BW.Game.Core.Missions
{
    public class CounterMissionTarget : MissionTarget
    {
        private int targetNumber;

        private string variableName;

        public int TargetNumber
        {
            get { return targetNumber; }
            set { targetNumber = value; }
        }

        public string VariableName
        {
            get { return variableName; }
            set { variableName = value; }
        }

        public override void Init(GameProcessor processor, UnitManager units)
        {
            base.Init(processor, units);

            GameApplication.Instance.Game.Variables.OnValueChanged += Variables_OnValueChanged;
        }

        private void Variables_OnValueChanged(object sender, VariableEventArgs e)
        {
            if (e.name == VariableName)
                FireChangedEvent();
        }

        public override void Deinit()
        {
            GameApplication.Instance.Game.Variables.OnValueChanged -= Variables_OnValueChanged;
        }

        public override string GetStatusText(Translator translator)
        {
            // Without a text token the fixed English text is used; a value of 3 against a target
            // of 5 gives (3/5).
            if (string.IsNullOrEmpty(TextToken))
                return string.Format("Fulfill the counter mission target. ({0}/{1})", GetCurrentValue(), TargetNumber);
            else
            {
                KeyValuePair<string, string>[] parameters = new KeyValuePair<string, string>[]
                {
                    new KeyValuePair<string, string>("current", GetCurrentValue().ToString()),
                    new KeyValuePair<string, string>("target", TargetNumber.ToString())
                };

                return base.GetStatusText(translator, parameters);
            }
        }

        private int GetCurrentValue()
        {
            // Reads the variable afresh on each call instead of caching it, so the status reflects
            // the latest value.
            return GameApplication.Instance.Game.Variables.GetValue<int>(VariableName);
        }
    }
}
