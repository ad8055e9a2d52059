/*
 * Holds the application's settings by name. The Init methods register a boolean, enum or list
 * setting with its default only the first time a name is seen. The typed getters look a setting up
 * and cast it.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Game
{
    public class SettingsManager
    {
        private readonly Dictionary<string, ISetting> _settings = new Dictionary<string, ISetting>();

        /// <summary>
        /// An unknown name throws KeyNotFoundException. A name registered as another kind throws
        /// InvalidCastException; GetEnum and GetList behave the same way.
        /// </summary>
        public BooleanSetting GetBool(string name) { return (BooleanSetting)_settings[name]; }

        public EnumSetting<T> GetEnum<T>(string name) { return (EnumSetting<T>)_settings[name]; }

        public ListSetting GetList(string name) { return (ListSetting)_settings[name]; }

        // Any registered setting by its name, as the options screen offers it.
        public ISetting Get(string name) { return _settings[name]; }

        // An Init of a name already known hands back the existing setting with its current value.
        public BooleanSetting InitBool(string name, string category, bool defaultValue)
        {
            if (!_settings.ContainsKey(name))
            {
                var setting = new BooleanSetting(name, category);
                setting.Value = defaultValue;
                _settings[name] = setting;
            }
            return GetBool(name);
        }

        /// <summary>
        /// As with InitBool, a later call with another default keeps the first value.
        /// </summary>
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
                // The value list is fixed when the name is first registered; later InitList calls
                // with other values do not change it.
                var setting = new ListSetting(name, category, values);
                setting.Selection = defaultValue;
                _settings[name] = setting;
            }
            return GetList(name);
        }
    }
}
