using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Game
{
    public class SettingsManager
    {
        public BooleanSetting GetBool(string v) { throw new NotImplementedException(); }

        public EnumSetting<T> GetEnum<T>(string name) { throw new NotImplementedException(); }

        public ListSetting GetList(string v) { throw new NotImplementedException(); }

        public BooleanSetting InitBool(string v1, string v2, bool v3) { throw new NotImplementedException(); }

        public EnumSetting<T> InitEnum<T>(string name, string category, T defaultValue) { throw new NotImplementedException(); }

        public ListSetting InitList(string name, string category, List<string> values, string defaultValue) { throw new NotImplementedException(); }
    }
}
