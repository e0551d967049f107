/*
 * Translates between Connect language codes and ISO 639-1 codes, and from Connect codes to the
 * Accept-Language value DCS expects. The single-code methods do the mapping, and the array and
 * collection overloads apply them element by element. The ISO-to-Connect mapping returns every
 * Connect variant of a language, so content can fall back to a regional edition. The two
 * directions are not exact inverses: "engp", "enca", "enin", "ensg" and "enid" all map to "en",
 * but "en" expands only to "en" and "enus".
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.DRASALIN.Common.Utilities
{
    public static class LanguageMapper
    {
        /// <summary>
        /// Matching is case-sensitive and exact, so only lowercase Connect codes are translated.
        /// Null and empty input come back as given, and any unlisted code passes through unchanged.
        /// For example, "frca" becomes "fr" and "xx" stays "xx".
        /// </summary>
        public static string FixLanguageCodeToISO(string langCode)
        {
            if (string.IsNullOrEmpty(langCode))
            {
                return langCode;
            }

            switch (langCode)
            {
            case "ptbr":
                return "pt";
            case "esme":
                return "es";
            case "jp":
                return "ja";
            case "rs":
                return "sr";
            case "dech":
                return "de";
            case "frch":
                return "fr";
            case "itch":
                return "it";
            case "hrbh":
                return "hr";
            case "rsbh":
                return "sr";
            case "enus":
                return "en";
            case "cz":
                return "cs";
            case "engp":
            case "enca":
            case "enin":
            case "ensg":
                return "en";
            case "frca":
                return "fr";
            case "enid":
                return "en";
            default:
                return langCode;
            }
        }

        /// <summary>
        ///  When showing interactive content (i.e. course catalogue) in a language not available in Connect CMS, serve content in the language where alternate is available
        /// </summary>
        /// <remarks>
        /// Strings here are connect language codes rather than ISO codes
        /// </remarks>
        /// <param name="isoLangcode"></param>
        /// <returns></returns>
        public static string[] GetConnectLangCodesFromIsoLangCode(string isoLangcode)
        {
            // Null or whitespace input returns a one-element array holding that same value rather
            // than an empty array.
            if (string.IsNullOrWhiteSpace(isoLangcode))
            {
                return new[] { isoLangcode };
            }

            // Lowercasing makes "PT" match, unlike FixLanguageCodeToISO, which does not fold case.
            isoLangcode = isoLangcode.ToLower();

            switch (isoLangcode)
            {
                // The plain code comes first and regional variants follow. For example, "fr"
                // yields ["fr", "frch", "frca"].
                case "pt":
                    return new[] { "pt", "ptbr" };
                case "es":
                    return new[] { "es", "esme" };
                case "ja":
                    return new[] { "jp" };
                case "sr":
                    return new[] { "rs", "rsbh" };
                case "hr":
                    return new[] { "hr", "hrbh" };
                case "de":
                    return new[] { "de", "dech" };
                case "fr":
                    return new[] { "fr", "frch", "frca" };
                case "it":
                    return new[] { "it", "itch" };
                case "en":
                    return new[] { "en", "enus" };
                case "cs":
                    return new[] { "cz" };
                default:
                    return new[] { isoLangcode };
            }
        }

        /// <summary>
        /// get language code in the format DCS expects to set HTTP_ACCEPT_LANGUAGE
        /// </summary>
        /// <param name="connectLanguageCode"></param>
        /// <returns></returns>
        public static string GetDcsHttpAcceptLanguageCode(string connectLanguageCode)
        {
            // Requires a non-null code. After trimming and lowercasing, a code such as " DECH " is
            // handled as "dech".
            connectLanguageCode = connectLanguageCode.Trim().ToLowerInvariant();

            if (connectLanguageCode == "tt")
            {
                return "en";
            }
            else if (connectLanguageCode == "ensg" || connectLanguageCode == "enin")
            {
                return "en";
            }
            else if (connectLanguageCode.Length > 2)
            {
                // Codes longer than two characters are treated as four letters, split into
                // language and region. Anything past the fourth character is ignored, and a
                // three-character code makes the second Substring throw. For example, "dech"
                // becomes "de-ch", which the switch turns into "de-CH".
                var dcsLanguageCode = connectLanguageCode.Substring(0, 2) + "-" + connectLanguageCode.Substring(2, 2);
                // Pairs not listed keep their lowercase hyphenated form; for example, "ptbr"
                // returns "pt-br". The listed Swiss and Bosnian variants get an uppercase region,
                // the English variants collapse to "en", and "esar" and "esco" become "es-me".
                switch (dcsLanguageCode)
                {
                    case "de-ch":
                        dcsLanguageCode = "de-CH";
                        break;
                    case "fr-ch":
                        dcsLanguageCode = "fr-CH";
                        break;
                    case "it-ch":
                        dcsLanguageCode = "it-CH";
                        break;
                    case "hr-bh":
                        dcsLanguageCode = "hr-BH";
                        break;
                    case "rs-bh":
                        dcsLanguageCode = "rs-BH";
                        break;
                    case "en-us":
                    case "en-gp":
                        dcsLanguageCode = "en";
                        break;
                    case "es-ar":
                    case "es-co":
                        dcsLanguageCode = "es-me";
                        break;
                    case "en-id":
                        dcsLanguageCode = "en";
                        break;
                }
                return dcsLanguageCode;
            }
            else
            {
                // Only codes of two characters or fewer reach here. A two-letter Latin American
                // country code becomes "es-me", and anything else, such as "de", is returned as
                // is.
                return RemapLatinLanguages(connectLanguageCode);
            }
        }

        private static string RemapLatinLanguages(string connectLanguageCode)
        {
            // Any other Latin languages, as hyphenated text, should just remap to es-me
            var spanishLanguageCodes = new List<string>
            {
                "ar", // Argentina
                "bo", // Bolivia
                "cl", // Chile
                "co", // Colombia
                "ec", // Ecuador
                "ev", // El Salvador
                "gt", // Guatemala
                "ho", // Honduras
                "pa", // Panama
                "pe", // Peru
                "py", // Paraguay
                "ur", // Uruguay
            };

            // This is an exact, case-sensitive lookup. The caller has already lowercased the code,
            // so "PE" arrives as "pe" and maps to "es-me".
            if (spanishLanguageCodes.Contains(connectLanguageCode))
            {
                return "es-me";
            }

            return connectLanguageCode;
        }

        /// <summary>
        /// Null or empty arrays are returned as they are. Otherwise a new array of the same length
        /// is built, and each element goes through the single-code overload, so null elements stay
        /// null.
        /// </summary>
        public static string[] FixLanguageCodeToISO(string[] langCodes)
        {
            if (langCodes == null || langCodes.Length == 0)
            {
                return langCodes;
            }

            return langCodes.Select(l => FixLanguageCodeToISO(l)).ToArray();
        }

        /// <summary>
        /// When showing interactive content (i.e. course catalogue) in a language not available in Connect CMS,
        /// serve content in the language where alternate is available
        /// </summary>
        /// <remarks>
        /// Strings here are connect language codes rather than ISO codes
        /// </remarks>
        /// <param name="isoLangcodes"></param>
        /// <returns></returns>
        public static IReadOnlyCollection<string> GetConnectLangCodesFromIsoLangCode(IReadOnlyCollection<string> isoLangcodes)
        {
            if (isoLangcodes == null || isoLangcodes.Count == 0)
            {
                return isoLangcodes;
            }

            // The expansions are flattened in input order, and duplicates are not removed. For
            // example, ["sr", "hr"] gives ["rs", "rsbh", "hr", "hrbh"], while ["fr", "fr"] repeats
            // all three French codes.
            return isoLangcodes.SelectMany(l => GetConnectLangCodesFromIsoLangCode(l)).ToArray();
        }
    }
}
