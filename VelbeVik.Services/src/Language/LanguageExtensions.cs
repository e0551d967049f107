using VelbeVik.Services.BusinessStream;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;

namespace VelbeVik.Services.Language
{
    /// <summary>
    /// Extensions for localization.
    /// </summary>
    public static class LanguageExtensions
    {
        /// <summary>
        /// Resolved once in the static constructor on first use of any extension here. The resolver
        /// must be set up before any string is localized.
        /// </summary>
        private static readonly ILanguageTranslationsService LanguageTranslationsService;
        private static readonly IBusinessStreamService BusinessStreamService;
        private static readonly string suffixForIA = "_IA";
        static LanguageExtensions()
        {
            LanguageTranslationsService = Resolver.Resolve<ILanguageTranslationsService>();
            BusinessStreamService = Resolver.Resolve<IBusinessStreamService>();
            // Loads the translation cache immediately, so the first Localize call does not see an
            // empty cache.
            LanguageTranslationsService.ReloadCache(null);
        }

        /// <summary>
        /// Localizes the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="fallBack">If translation is not found the fall back value to use.</param>
        /// <returns>translation for the supplied key if found; otherwise, the key itself.</returns>
        public static string Localize(this string key, string fallBack = null)
        {
            return LanguageTranslationsService.Translate(key, fallBack);
        }
        /// <summary>
        /// Localizes per business stream.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public static string LocalizePerBusinessStream(this string key)
        {            
            // Every stream except WindSolar uses the suffixed key. For example, "Title" becomes
            // "Title_IA", and no fallback to the plain key is passed.
            if (BusinessStreamService.CurrentBusinessStream != DRAVEVIO.DRASALIN.Common.Enums.BusinessStream.WindSolar)
            {
                return LanguageTranslationsService.Translate(key + suffixForIA);
            }
            return LanguageTranslationsService.Translate(key);
        }
        /// <summary>
        /// Localizes the key and fills the translated pattern with the numbers.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="numbers">The numbers.</param>
        /// <returns></returns>
        public static string LocalizePlural(this string key, params int[] numbers)
        {
            // The key is translated first, and the translated text is passed as the plural
            // pattern.
            return LanguageTranslationsService.FormatPlural(key.Localize(), numbers);
        }

        public static string RemoveSoftHyphens(this string input)
        {
            // The escaped string removes the literal six-character text backslash-u00AD, not the
            // single soft-hyphen character.
            return input.Replace("\\u00AD", string.Empty);
        }
    }
}
