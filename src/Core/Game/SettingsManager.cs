using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Game
{
    public class SettingsManager
    {
        private readonly Dictionary<string, ISetting> _settings = new Dictionary<string, ISetting>();

        public BooleanSetting GetBool(string v) { return (BooleanSetting)_settings[v]; }

        public EnumSetting<T> GetEnum<T>(string name) { return (EnumSetting<T>)_settings[name]; }

        public ListSetting GetList(string v) { return (ListSetting)_settings[v]; }

        // Any registered setting by its name, as the options screen offers it.
        public ISetting Get(string name) { return _settings[name]; }

        // An Init of a name already known hands back the existing setting with its current value.
        public BooleanSetting InitBool(string v1, string v2, bool v3)
        {
            if (!_settings.ContainsKey(v1))
            {
                var setting = new BooleanSetting(v1, v2);
                setting.Value = v3;
                _settings[v1] = setting;
            }
            return GetBool(v1);
        }

        public EnumSetting<T> InitEnum<T>(string name, string category, T defaultValue)
        {
            if (!_settings.ContainsKey(name))
            {
                var setting = new EnumSetting<T>(name, category);
                setting.Value = defaultValue;
                _settings[name] = setting;
            }
            return GetEnum<T>(name);
        }

        public ListSetting InitList(string name, string category, List<string> values, string defaultValue)
        {
            if (!_settings.ContainsKey(name))
            {
                var setting = new ListSetting(name, category, values);
                setting.Selection = defaultValue;
                _settings[name] = setting;
            }
            return GetList(name);
        }
    }
}
