using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.I18n
{
    public class Translator
    {
        public string LanguagePath { get; set; }
        public string StreamingAssetsPath { get; set; }
        public event EventHandler OnVoiceLanguageChanged;

        public void Init(string v) { throw new NotImplementedException(); }

        public string Translate(string v) { throw new NotImplementedException(); }

        public string Translate(string key, string standard) { throw new NotImplementedException(); }

        public string Translate(string v, KeyValuePair<string, string>[] parameters) { throw new NotImplementedException(); }
    }
}
