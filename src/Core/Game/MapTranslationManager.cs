namespace GalsaNia.BW.Game.Core.Game
{
  using System.Collections.Generic;
  using System.Linq;

  /// <summary>
  /// Manages map translations.
  /// </summary>
  public class MapTranslationManager : I18n.ITranslationProvider, IConfigurableMapTranslationManager
  {
    /// <summary>
    /// Outer key is the translation token, inner key is the language, value is the text for that
    /// language.
    /// </summary>
    private Dictionary<string, Dictionary<string, string>> _textsByLanguageByKey;

    /// <summary>
    /// Initializes a new instance of the <see cref="MapTranslationManager"/> class.
    /// </summary>
    public MapTranslationManager()
    {
      this._textsByLanguageByKey = new Dictionary<string, Dictionary<string, string>>();
    }

    /// <summary>
    /// Translates the specified token.
    /// </summary>
    /// <param name="token">The token to translate.</param>
    /// <param name="language">The target language.</param>
    /// <param name="fallbackLanguage">The fallback language, when translations target language is not found.</param>
    /// <returns>
    /// The translated string.
    /// </returns>
    string I18n.ITranslationProvider.Translate(string token, string language, string fallbackLanguage)
    {
      // An unknown token yields null rather than the token itself, so callers must handle null.
      if (!this._textsByLanguageByKey.ContainsKey(token))
      {
        return null;
      }

      var translations = this._textsByLanguageByKey[token];
      // A token that has no language entries also yields null.
      if (!(translations.Any()))
      {
        return null;
      }

      // Lookup order is the requested language, then the fallback language, then any stored
      // language.
      if (translations.ContainsKey(language))
      {
        return translations[language];
      }
      else if (translations.ContainsKey(fallbackLanguage))
      {
        return translations[fallbackLanguage];
      }
      else
      {
        // Dictionary enumeration order is not specified, so this last resort can return any of the
        // stored languages.
        return translations.First().Value;
      }
    }

    /// <summary>
    /// Gets the map loader.
    /// </summary>
    /// <returns>
    /// A map loader.
    /// </returns>
    public Resources.IMapLoader GetMapLoader()
    {
      return new MapLoader(this);
    }

    /// <summary>
    /// Exposes the live dictionary, not a copy. Edits through it change what Translate returns and
    /// what SaveMap writes, until LoadMap swaps in a new instance.
    /// </summary>
    Dictionary<string, Dictionary<string, string>> IConfigurableMapTranslationManager.TextsByLanguageByKey
    {
      get { return this._textsByLanguageByKey; }
    }

    /// <summary>
    /// Loads and saves data from and to maps.
    /// </summary>
    private class MapLoader : Resources.IMapLoader
    {
      /// <summary>
      /// The translation group node name
      /// </summary>
      private const string NodeSetTranslationNodes = "translationNodes";

      /// <summary>
      /// The translation node item
      /// </summary>
      private const string NodeItemTranslationNode = "translationNode";

      /// <summary>
      /// The translation node key attribute name
      /// </summary>
      private const string AttributeTranslationNodeName = "key";

      /// <summary>
      /// The language group node name
      /// </summary>
      private const string NodeSetLanguages = "languages";

      /// <summary>
      /// The language item node name
      /// </summary>
      private const string NodeItemLanguage = "language";

      /// <summary>
      /// The language item key attribute
      /// </summary>
      private const string AttributeLanguageKey = "key";

      /// <summary>
      /// The language item text attribute.
      /// </summary>
      private const string AttributeLanguageText = "text";

      /// <summary>
      /// The subject object.
      /// </summary>
      private readonly MapTranslationManager _subject;

      /// <summary>
      /// Initializes a new instance of the <see cref="MapTranslationManager.MapLoader"/> class.
      /// </summary>
      /// <param name="subject">The subjected manager.</param>
      public MapLoader(MapTranslationManager subject)
      {
        this._subject = subject;
      }

      /// <summary>
      /// Loads from the specified element.
      /// </summary>
      /// <param name="element">The source element.</param>
      public void LoadMap(Resources.IGraphSerializer element)
      {
        // A fresh dictionary replaces the old one before reading, so loading discards all earlier
        // texts instead of merging. A reference obtained earlier keeps the old instance.
        var map = this._subject._textsByLanguageByKey = new Dictionary<string, Dictionary<string, string>>();

        var nodeSetTranslationNodes = element.GetChildNode(NodeSetTranslationNodes);
        foreach (var nodeTranslationNode in nodeSetTranslationNodes.GetChildNodes(NodeItemTranslationNode))
        {
          // A node without a key attribute gets the default value. Two such nodes, or any repeated
          // key, make Add throw.
          var translationNodeKey = nodeTranslationNode.GetAttribute(AttributeTranslationNodeName, "");
          map.Add(translationNodeKey, new Dictionary<string, string>());
          var nodeLanguages = nodeTranslationNode.GetChildNode(NodeSetLanguages);
          foreach (var nodeLanguage in nodeLanguages.GetChildNodes(NodeItemLanguage))
          {
            var languageKey = nodeLanguage.GetAttribute(AttributeLanguageKey, "");
            var languageText = nodeLanguage.GetAttribute(AttributeLanguageText, "");
            // A language repeated within one translation node makes Add throw.
            map[translationNodeKey].Add(languageKey, languageText);
          }
        }
      }

      /// <summary>
      /// Saves to the specified element.
      /// </summary>
      /// <param name="element">The target element.</param>
      public void SaveMap(Resources.IGraphSerializer element)
      {
        // Writes the same nesting that LoadMap reads: translationNodes, then translationNode with
        // a key, then languages, then language with key and text.
        var setNode = element.CreateChildNode(NodeSetTranslationNodes);
        foreach (var nodeKey in this._subject._textsByLanguageByKey.Keys)
        {
          var node = setNode.CreateChildNode(NodeItemTranslationNode);
          node.SetAttribute(AttributeTranslationNodeName, nodeKey);
          var nodeLanguages = node.CreateChildNode(NodeSetLanguages);
          foreach (var languageKey in this._subject._textsByLanguageByKey[nodeKey].Keys)
          {
            var languageNode = nodeLanguages.CreateChildNode(NodeItemLanguage);
            languageNode.SetAttribute(AttributeLanguageKey, languageKey);
            languageNode.SetAttribute(AttributeLanguageText, this._subject._textsByLanguageByKey[nodeKey][languageKey]);
          }
        }
      }
    }
  }
}
