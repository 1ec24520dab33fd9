using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Opc.DaldaNix
{
    using Opc.Ua;

    /// <summary>
    /// Configures and resolves display names and descriptions of nodes, methods and encodings translated into different locales and cultures.
    /// </summary>
    public class OpcNodeGlobalization
    {
        #region Private Members

        /// <summary>
        /// The node doubles as the lock object for every access to _entries.
        /// </summary>
        private readonly IOpcNode _node;
        /// <summary>
        /// This stays null until the first Add. Readers treat null as having no translations.
        /// </summary>
        private Dictionary<string, string> _entries;

        #endregion

        #region Internal Constructors

        internal OpcNodeGlobalization(IOpcNode node)
        {
            _node = node;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the cultures for which translations are available for the node.
        /// </summary>
        public IEnumerable<CultureInfo> Cultures
        {
            get
            {
                // The locales are converted lazily on each enumeration. The keys come from culture
                // names that were already resolved in Add, so GetCultureInfo succeeds for them.
                return this.Locales.Select(c => CultureInfo.GetCultureInfo(c));
            }
        }

        /// <summary>
        /// Gets the locales for which translations are available for the node.
        /// </summary>
        public IEnumerable<string> Locales
        {
            get
            {
                // The live key collection is returned without a lock or copy, so it reflects later
                // changes made by Add and Remove.
                var keys = _entries?.Keys;
                return keys ?? Enumerable.Empty<string>();
            }
        }

        /// <summary>
        /// Gets the translations for the node.
        /// </summary>
        public IEnumerable<string> Values
        {
            get
            {
                var values = _entries?.Values;
                return values ?? Enumerable.Empty<string>();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a translation of the node.
        /// </summary>
        /// <param name="cultureName">The name of the culture for which the translation is.</param>
        /// <param name="value">The translation.</param>
        public void Add(string cultureName, string value)
        {
            // Get the culture by the name to verify that the name of 
            // the culture is not arbitrary but an existing culture.
            ArgumentGuard.IsNotNullOrEmpty(cultureName, nameof(cultureName));

            // GetCultureInfo throws CultureNotFoundException for names it does not know, so
            // arbitrary keys never get in.
            var culture = CultureInfo.GetCultureInfo(cultureName);
            this.Add(culture, value);
        }

        /// <summary>
        /// Adds a translation of the node.
        /// </summary>
        /// <param name="culture">The culture for which the translation is.</param>
        /// <param name="value">The translation.</param>
        public void Add(CultureInfo culture, string value)
        {
            ArgumentGuard.IsNotNull(culture, nameof(culture), false);

            // Neutral cultures such as "de" are rejected. Keys are always specific names, and
            // neutral matching is done at lookup by TryFindNeutralCulture.
            if (culture.IsNeutralCulture)
            {
                throw new ArgumentException(OpcResources.CultureMustNotBeNeutral, nameof(culture));
            }

            // This lock is shared with anything else that locks the node, and it guards the lazy
            // creation of the dictionary.
            lock (_node)
            {
                if (_entries == null)
                {
                    _entries = new Dictionary<string, string>();
                }

                // Adding the same culture again replaces the earlier translation.
                _entries[culture.Name] = value;
            }
        }

        /// <summary>
        /// Clears all translations of the node.
        /// </summary>
        public void Clear()
        {
            lock (_node)
            {
                _entries?.Clear();
            }
        }

        /// <summary>
        /// Removes a translation of the node.
        /// </summary>
        /// <param name="cultureName">The name of the culture for which the translation is.</param>
        public void Remove(string cultureName)
        {
            // Get the culture by the name to verify that the name of 
            // the culture is not arbitrary but an existing culture.
            ArgumentGuard.IsNotNullOrEmpty(cultureName, nameof(cultureName));

            // An unknown name throws here before any removal takes place.
            var culture = CultureInfo.GetCultureInfo(cultureName);
            this.Remove(culture);
        }

        /// <summary>
        /// Removes a translation of the node.
        /// </summary>
        /// <param name="culture">The culture for which the translation is.</param>
        public void Remove(CultureInfo culture)
        {
            ArgumentGuard.IsNotNull(culture, nameof(culture), false);

            if (culture.IsNeutralCulture)
            {
                throw new ArgumentException(OpcResources.CultureMustNotBeNeutral, nameof(culture));
            }

            lock (_node)
            {
                // Removing a culture that has no entry, or removing before any Add, does nothing.
                _entries?.Remove(culture.Name);
            }
        }

        /// <summary>
        /// Translates the specified text according to the translations.
        /// </summary>
        /// <param name="context">The current context.</param>
        /// <param name="text">The text to translate.</param>
        /// <returns>
        ///   <para>
        ///   The translation of the <paramref name="text" /> value.
        ///   </para>
        ///   <para>
        ///   The <paramref name="text" /> value will be returned, if the text could not be translated.
        ///   </para>
        /// </returns>
        public OpcText Translate(OpcContext context, OpcText text)
        {
            ArgumentGuard.IsNotNull(context, nameof(context), false);
            ArgumentGuard.IsNotNull(text, nameof(text), false);

            lock (_node)
            {
                // Without any translations the original text instance is returned unchanged.
                if (_entries != null)
                {
                    // Get a list of preferredLocales, the translations, the locale
                    // and the translation information from the context.
                    IList<string> preferredLocales = OpcContainerExtensions.ContentOrDefault<ISystemContext>(context).PreferredLocales;
                    // The underlying LocalizedText is taken so that its TranslationInfo can drive
                    // the lookup.
                    var translations = OpcContainerExtensions.ContentOrDefault<LocalizedText>(text);

                    // The nested lock in the private Translate re-enters this lock, which works
                    // because Monitor locks are reentrant.
                    var value = this.Translate(preferredLocales, translations, translations.TranslationInfo);
                    return (OpcText)value;
                }
            }

            return text;
        }

        #endregion

        #region Internal Methods

        internal LocalizedText TranslateLocalized(ISystemContext context, LocalizedText value)
        {
            ArgumentGuard.IsNotNull(context, nameof(context), false);
            ArgumentGuard.IsNotNull(value, nameof(value), false);

            lock (_node)
            {
                if (_entries != null)
                {
                    // Get a list of preferredLocales, the translations, the locale
                    // and the translation information from the context.
                    IList<string> preferredLocales = context.PreferredLocales;

                    return this.Translate(preferredLocales, value, value.TranslationInfo);
                }
            }

            return value;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// An exact locale match stops the scan. A neutral match is only a fallback, and an earlier
        /// neutral match is kept over a later one. For example, with preferred locales ["de-AT",
        /// "fr-FR"] and a single entry "de-DE", "de-AT" reduces to "de", which matches "de-DE", and
        /// that entry is returned.
        /// </summary>
        private string FindText(IList<string> preferredLocales, out CultureInfo culture)
        {
            culture = null;

            string text = null;
            string textNeutral = null;

            for (int i = 0; i < preferredLocales?.Count; i++)
            {
                CultureInfo preferredCulture;

                try
                {
                    preferredCulture = CultureInfo.GetCultureInfo(preferredLocales[i]);
                }
                catch (CultureNotFoundException)
                {
                    continue;
                }
                
                // Look for a matching translation which results from a preferred locale of the 
                // client request which was equal to a culture of the server instance.
                if (_entries.TryGetValue(preferredCulture.Name, out text))
                {
                    culture = preferredCulture;
                    break;
                }

                // Look for a matching translation which results from a preferred locale of the 
                // client request which was a parent or child of a culture of the server instance.
                if (textNeutral == null &&
                    this.TryFindNeutralCulture(preferredCulture, out preferredCulture) &&
                    _entries.TryGetValue(preferredCulture.Name, out textNeutral))
                {
                    culture = preferredCulture;
                }
            }

            // An exact match wins over a neutral one. The result is null when nothing matched.
            return text ?? textNeutral;
        }

        private LocalizedText Translate(IList<string> preferredLocales, LocalizedText textValue, TranslationInfo translationInfo)
        {
            // Return the same instance if the client requested the 
            // name in the same locale as the LocalizedText value. 
            if (preferredLocales?.Count > 0)
            {
                // This is a shortcut for when the client's first choice is already the locale of
                // the value, so no new object is created.
                if (textValue != null &&
                    preferredLocales[0] == textValue.Locale)
                {
                    return textValue;
                }

                // When the first choice is the locale of the source translation, the original is
                // rebuilt from the TranslationInfo.
                if (preferredLocales[0] == translationInfo?.Locale)
                {
                    return new LocalizedText(translationInfo);
                }
            }

            // Retrieve the original text and the culture to which we still 
            // have to translate the node according to the client's request.
            // The TranslationInfo property of the name value is set to identify the original name
            // of the Node if we later return the name as LocalizedText value to the caller.
            string text = translationInfo?.Text;
            var culture = CultureInfo.InvariantCulture;

            // Look up the translation by the preferred locales.
            lock (_node)
            {
                // This overwrites both the text and the culture initialised above.
                text = this.FindText(preferredLocales, out culture);

                // Return the same instance if there is no translation for the client request.
                if (text == null)
                {
                    // The caller gets the untranslated instance back when no entry matched.
                    return textValue;
                }

                // If we found text for the name, but without a culture, try to create a culture out of the translation information's locale.
                if (culture == null &&
                    translationInfo?.Args?.Length > 0 &&
                    !string.IsNullOrEmpty(translationInfo.Locale))
                {
                    try
                    {
                        // The CultureInfo constructor throws for unknown names, and the catch
                        // falls back to the invariant culture.
                        CultureInfo refinedCulture = new CultureInfo(translationInfo.Locale);
                        culture = refinedCulture;
                    }
                    catch
                    {
                        // If we cannot refine the culture, we keep the culture invariant.
                        culture = CultureInfo.InvariantCulture;
                    }
                }
            }

            // Format the text to include the arguments specified in the translation information of the requested name.
            string translationText = text;

            // Arguments are applied only when TranslationInfo carries any.
            if (translationInfo?.Args?.Length > 0)
            {
                try
                {
                    // A translation whose placeholders do not fit the arguments throws
                    // FormatException. In that case the raw translation is used instead of failing
                    // the request.
                    translationText = string.Format(culture, text, translationInfo.Args);
                }
                catch
                {
                    translationText = text;
                }
            }

            // Create a new LocalizedText value and retain the original translationInfo. 
            return new LocalizedText(culture.Name, translationText) {
                TranslationInfo = translationInfo
            };
        }

        /// <summary>
        /// A specific culture is first reduced to its parent, for example "de-AT" to "de". That
        /// name is then compared ordinally against the two-letter language name of each stored
        /// culture, and the first stored culture that matches is returned.
        /// </summary>
        private bool TryFindNeutralCulture(CultureInfo culture, out CultureInfo neutralCulture)
        {
            neutralCulture = null;

            if (!culture.IsNeutralCulture)
            {
                culture = culture.Parent;
            }

            string neutralName = culture.Name;

            foreach (CultureInfo cultureCandidate in this.Cultures)
            {
                string neutralCultureCandidate = cultureCandidate.TwoLetterISOLanguageName;

                if (string.Equals(neutralName, neutralCultureCandidate, StringComparison.Ordinal))
                {
                    neutralCulture = cultureCandidate;
                    break;
                }
            }

            return neutralCulture != null;
        }

        #endregion
    }
}
