namespace GalsaNia.BW.Game.Core.I18n
{
    /// <summary>
    /// Looks up a token in a language and falls back to a second language when the first lacks it.
    /// </summary>
    public interface ITranslationProvider
    {
        /// <summary>
        /// Returns the translation in the given language, if it contains the given token. If not, try to translate the token in the fallback language.
        /// </summary>
        /// <param name="token">The token for translation</param>
        /// <param name="language">The language to translate from</param>
        /// <param name="fallbackLanguage">A translation to use if the current language does not contain the token</param>
        /// <returns>A translated string</returns>
        string Translate(string token, string language, string fallbackLanguage);
    }
}
