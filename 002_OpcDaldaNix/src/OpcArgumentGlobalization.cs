using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a globalized description that is used to aid OPC clients 
    /// in displaying a user-friendly message for a method argument.
    /// </summary>
    public class OpcArgumentGlobalization
    {
        #region Fields

        private readonly object    gate;
        /// <summary>
        /// Created lazily on the first Add; while it is null, Translate and Localize hand back the
        /// given text unchanged. Keys are specific culture names such as "en-US", never neutral
        /// ones.
        /// </summary>
        private          Dictionary<string, string> cultureMap;

        #endregion

        #region Constructors

        internal OpcArgumentGlobalization()
        {
            this.gate = new Object();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a collection holding the cultures for which the globalization 
        /// description has a localized value.
        /// </summary>
        public IEnumerable<CultureInfo> Cultures
            => Locales.Select(x => CultureInfo.GetCultureInfo(x));

        /// <summary>
        /// Gets a collection holding the locales for which the argument globalization description has a localized value.
        /// </summary>
        public IEnumerable<string> Locales 
            => cultureMap?.Keys ?? Enumerable.Empty<string>();

        /// <summary>
        /// Gets a collection holding the locale-dependent values that are 
        /// attached to this argument globalization description.
        /// </summary>
        public IEnumerable<string> Values 
            => cultureMap?.Values ?? Enumerable.Empty<string>();

        #endregion

        #region Methods

        /// <summary>
        /// Assigns a localized value to the specified culture.
        /// </summary>
        /// <param name="cultureName">
        /// The name of the associated culture for the localized value.
        /// </param>
        /// <param name="value">
        /// A localized representation of this argument globalization description.
        /// </param>
        public void Add(string cultureName, string value)
        {
            ArgumentValidator.AssertNotNull(cultureName, nameof(cultureName));

            var cultureInfo = CultureInfo.GetCultureInfo(cultureName);

            Add(cultureInfo, value);
        }

        /// <summary>
        /// Assigns a localized value to the specified culture.
        /// </summary>
        /// <param name="culture">
        /// The culture for the localized value.
        /// </param>
        /// <param name="value">
        /// A localized representation of this argument globalization description.
        /// </param>
        public void Add(CultureInfo culture, string value)
        {
            ArgumentValidator.AssertNotNull(culture, nameof(culture), false);

            // Neutral cultures are rejected, so every key is a specific culture and the parent
            // lookup in GetCultureNameOrParentCultureName can reach it through its two-letter
            // language name.
            if (culture.IsNeutralCulture)
            {
                throw new ArgumentException(
                    Resources.Error_NeutralCultureNotSupported,
                    "culture");
            }

            lock (gate)
            {
                if (cultureMap == null)
                {
                    cultureMap = new Dictionary<string, string>();
                }

                // Adding a second value for the same culture replaces the first one instead of
                // throwing.
                cultureMap[culture.Name] = value;
            }
        }

        /// <summary>
        /// Removes all localized values from this argument globalization description.
        /// </summary>
        public void Clear()
        {
            lock (gate)
            {
                cultureMap?.Clear();
            }
        }

        /// <summary>
        /// Removes the value for the specified culture from this argument globalization description.
        /// </summary>
        /// <param name="cultureName">
        /// The name of the culture for which the value is to be removed.
        /// </param>
        public void Remove(string cultureName)
        {
            ArgumentValidator.AssertNotNull(cultureName, nameof(cultureName));

            var cultureInfo = CultureInfo.GetCultureInfo(cultureName);

            Remove(cultureInfo);
        }

        /// <summary>
        /// Removes the value for the specified culture from this argument globalization description.
        /// </summary>
        /// <param name="culture">
        /// The culture for which the value is to be removed.
        /// </param>
        public void Remove(CultureInfo culture)
        {
            ArgumentValidator.AssertNotNull(culture, nameof(culture), false);

            // Same rule as in Add: a neutral culture can never be a key, so removing one is
            // treated as an error.
            if (culture.IsNeutralCulture)
            {
                throw new ArgumentException(
                    Resources.Error_NeutralCultureNotSupported,
                    "culture");
            }

            lock (gate)
            {
                cultureMap?.Remove(culture.Name);
            }
        }

        /// <summary>
        /// Gets the best matching locale-dependent representation for this argument
        /// globalization description and the current context.
        /// </summary>
        /// <param name="context">
        /// An <see cref="OpcContext"/> that provides useful information about 
        /// context in which this method is called.
        /// </param>
        /// <param name="text">
        /// An <see cref="OpcText"/> that describes the usage of this argument 
        /// globalization description.
        /// </param>
        /// <returns>
        /// A <see cref="OpcText"/> that is best localized representation of 
        /// this argument globalization description for the specified context.
        /// </returns>
        public OpcText Translate(OpcContext context, OpcText text)
        {
            ArgumentValidator.AssertNotNull(context, nameof(context), false);
            ArgumentValidator.AssertNotNull(text, nameof(text), false);

            // The lock is re-entrant on the same thread, so the nested locks in Translate and
            // GetLocalizedValue cannot deadlock.
            lock (this.gate)
            {
                if (this.cultureMap == null)
                {
                    // no globalized values available 

                    return text;
                }

                var preferredLocales = ContainerUnwrapper.ContentOf<Ua.ISystemContext>(context).PreferredLocales;
                var localizedText    = ContainerUnwrapper.ContentOf<Ua.LocalizedText>(text);

                return (OpcText)Translate(
                    preferredLocales,
                    localizedText,
                    localizedText.TranslationInfo);
            }
        }

        #endregion

        #region Internal Methods

        internal Ua.LocalizedText Localize(
            Ua.ISystemContext context,
            Ua.LocalizedText  text)
        {
            ArgumentValidator.AssertNotNull(context, nameof(context), false);
            ArgumentValidator.AssertNotNull(text, nameof(text), false);

            lock (this.gate)
            {
                if (this.cultureMap == null)
                {
                    return text;
                }

                var preferredLocales = context.PreferredLocales;

                return Translate(
                    preferredLocales,
                    text,
                    text.TranslationInfo);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Walks the preferred locales in order. An exact match wins at once; otherwise a culture
        /// that shares the language is remembered as a fallback. For example, preferences "de-AT",
        /// "en-US" against keys "de-DE" and "en-US" return the "en-US" value, because exact matches
        /// beat language matches.
        /// </summary>
        private string GetLocalizedValue(
            IList<string>  preferredLocales, 
            out CultureInfo cultureInfo)
        {
            cultureInfo = null;

            string localizedValue = null;
            string neutralCultureValue = null;

            for (int i = 0; i < (preferredLocales?.Count ?? 0); i++)
            {
                CultureInfo propertyCultureInfo;

                try
                {
                    propertyCultureInfo = CultureInfo.GetCultureInfo(preferredLocales[i]);
                }
                catch (CultureNotFoundException)
                {
                    continue;
                }

                if (cultureMap.TryGetValue(propertyCultureInfo.Name, out localizedValue))
                {
                    cultureInfo = propertyCultureInfo;
                    break;
                }

                // The first language match is kept as the fallback. cultureInfo also stays set even
                // when a later exact match is absent.
                if (neutralCultureValue == null &&
                    GetCultureNameOrParentCultureName(propertyCultureInfo, out propertyCultureInfo))
                {
                    if (cultureMap.TryGetValue(propertyCultureInfo.Name, out neutralCultureValue))
                    {
                        cultureInfo = propertyCultureInfo;
                    }
                }
            }

            return localizedValue ?? neutralCultureValue;
        }

        private Ua.LocalizedText Translate(
            IList<string>        preferredLocales,
            Ua.LocalizedText     text,
            Ua.TranslationInfo translationInfo)
        {
            // When the first preferred locale already matches the text or its translation info,
            // the map is skipped entirely.
            if (preferredLocales != null && preferredLocales.Count > 0)
            {
                if (text != null && preferredLocales[0] == text.Locale)
                {
                    return text;
                }

                if (preferredLocales[0] == translationInfo?.Locale)
                {
                    return new Ua.LocalizedText(translationInfo);
                }
            }

            var textValue = translationInfo?.Text;
            var cultureInfo = CultureInfo.InvariantCulture;

            lock (this.gate)
            {
                textValue = GetLocalizedValue(
                    preferredLocales, 
                    out cultureInfo);

                // With no match in the map, the original text is returned as it was.
                if (textValue == null)
                {
                    return text;
                }

                // cultureInfo is null only when nothing matched, and that case has already
                // returned above, so this branch applies only to a non-null cultureInfo.
                if (cultureInfo == null && translationInfo != null &&
                    translationInfo.Args != null && translationInfo.Args.Length > 0 &&
                    !String.IsNullOrEmpty(translationInfo.Locale))
                {
                    try
                    {
                        // create a culture info for the format arguments.
                        cultureInfo = new CultureInfo(translationInfo.Locale);
                    }
                    catch
                    {
                        cultureInfo = CultureInfo.InvariantCulture;
                    }
                }
            }

            var translatedValue = textValue;

            // A format string that does not fit its arguments throws FormatException; the text is
            // then returned without formatting instead of failing.
            if (translationInfo != null && translationInfo.Args != null && translationInfo.Args.Length > 0)
            {
                try
                {
                    translatedValue = String.Format(cultureInfo, textValue, translationInfo.Args);
                }
                catch
                {
                    translatedValue = textValue;
                }
            }

            return new Ua.LocalizedText(cultureInfo.Name, translatedValue)
            {
                TranslationInfo = translationInfo
            };
        }

        private bool GetCultureNameOrParentCultureName(
            CultureInfo sourceCultureInfo, 
            out CultureInfo targetCultureInfo)
        {
            targetCultureInfo = null;

            // A specific culture is reduced to its parent, for example "en-US" to "en", so it can
            // be compared with the two-letter language names of the stored cultures.
            if (!sourceCultureInfo.IsNeutralCulture)
            {
                // Get neutral ULC for en-us
                sourceCultureInfo = sourceCultureInfo.Parent;
            }

            string sourceCultureName = sourceCultureInfo.Name;

            // Returns the first stored culture in dictionary order, so when several cultures share
            // a language, which one is picked is not defined.
            foreach (var cultureInfo in Cultures)
            {
                string supportedCultureName = cultureInfo.TwoLetterISOLanguageName;

                if (string.Equals(
                    sourceCultureName, 
                    supportedCultureName, 
                    StringComparison.Ordinal))
                {
                    targetCultureInfo = cultureInfo;
                    break;
                }
            }

            return targetCultureInfo != null;
        }

        #endregion
    }
}
