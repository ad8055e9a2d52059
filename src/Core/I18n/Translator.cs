/*
 * Until Init runs, Language is null and both dictionaries are empty, so Translate returns a
 * provider's text or the given default. Init loads the English file, then the chosen language's
 * file, and raises OnVoiceLanguageChanged only when a language that was already set changes. Every
 * Translate overload ends in Translate(key, standard), which asks the providers in the order they
 * were added before the dictionaries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Core.I18n
{
    /// <summary>
    /// Texts by key from LanguagePath/&lt;language&gt;.txt, one "key=text" a line ('#' starts a
    /// comment). A key missing in the chosen language falls back to English; the translation
    /// providers (a map's own texts, the map descriptions) come before both.
    /// </summary>
    public class Translator
    {
        public const string FallbackLanguage = "English";

        private readonly List<ITranslationProvider> _providers = new List<ITranslationProvider>();
        private Dictionary<string, string> _texts = new Dictionary<string, string>();
        private Dictionary<string, string> _fallbackTexts = new Dictionary<string, string>();

        public string LanguagePath { get; set; }
        public string StreamingAssetsPath { get; set; }
        public string Language { get; private set; }
        public event EventHandler OnVoiceLanguageChanged;

        public void AddTranslationProvider(ITranslationProvider provider)
        {
            _providers.Add(provider);
        }

        public void Init(string language)
        {
            string previous = Language;
            Language = language;
            _fallbackTexts = LoadLanguage(FallbackLanguage);
            // For English both fields share one dictionary, so the file is read once and the
            // fallback lookup finds the same entries.
            _texts = language == FallbackLanguage ? _fallbackTexts : LoadLanguage(language);
            Logger.Log("I18n: " + language + " with " + _texts.Count + " texts (" + _fallbackTexts.Count + " in " + FallbackLanguage + ")", LogLevel.Log);
            // The voices come in the chosen language too, so a change of language changes them.
            if (previous != null && previous != language && OnVoiceLanguageChanged != null)
                OnVoiceLanguageChanged(this, EventArgs.Empty);
        }

        private Dictionary<string, string> LoadLanguage(string language)
        {
            var texts = new Dictionary<string, string>();
            // A null LanguagePath becomes an empty one, which gives a relative path such as
            // English.txt.
            string file = Path.Combine(LanguagePath ?? "", language + ".txt");
            // A missing file gives an empty dictionary, so every key goes on to the fallback or to
            // the default.
            if (!File.Exists(file))
            {
                Logger.Log("I18n: no texts for " + language + " at " + file, LogLevel.Warning);
                return texts;
            }
            foreach (string line in File.ReadAllLines(file))
            {
                int split = line.IndexOf('=');
                // split is -1 for a line without '=' and 0 for a line that starts with '='. Both
                // are skipped, so no key is ever empty.
                if (line.StartsWith("#") || split < 1)
                    continue;
                // The first '=' splits the line, so "a=b=c" gives key "a" and text "b=c". A key
                // that appears again overwrites the earlier text.
                texts[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
            }
            return texts;
        }

        public string Translate(string key)
        {
            // The key is its own default, so a missing text shows the key itself.
            return Translate(key, key);
        }

        public string Translate(string key, string standard)
        {
            // A null key returns the default without asking the providers.
            if (key == null)
                return standard;
            // The first provider that returns a non-null text wins; null means the provider has no
            // text for the key.
            foreach (ITranslationProvider provider in _providers)
            {
                string text = provider.Translate(key, Language, FallbackLanguage);
                if (text != null)
                    return text;
            }
            string result;
            // The chosen language is tried before English; the default is used only if both lack
            // the key.
            if (_texts.TryGetValue(key, out result) || _fallbackTexts.TryGetValue(key, out result))
                return result;
            return standard;
        }

        // A parameter named "playerName" fills "{playerName}" in the text.
        public string Translate(string key, KeyValuePair<string, string>[] parameters)
        {
            string text = Translate(key);
            if (parameters != null)
            {
                // Replace swaps every occurrence, in parameter order. If a value contains another
                // placeholder, a later parameter replaces that placeholder as well.
                foreach (var parameter in parameters)
                    text = text.Replace("{" + parameter.Key + "}", parameter.Value);
            }
            return text;
        }
    }
}
