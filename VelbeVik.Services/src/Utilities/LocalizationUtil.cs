using System;
using System.Linq;
using System.Reflection;

namespace VelbeVik.Services.Utilities
{
    public static class LocalizationUtil
    {
        public static bool CompareToString(this Languages languages, string languageName)
        {
            // ToUpper adds nothing under a case-insensitive compare; a null name throws. The code is
            // the first name declared for the value: ToString may give an alias (English for en).
            return Code(languages).Equals(languageName.ToUpper(), StringComparison.OrdinalIgnoreCase);
        }

        public static Countries ConvertStringToCountry(this string country)
        {
            // Throws for a null name or one that is not a Countries member; the match ignores the
            // input's case only because it is upper-cased first.
            return (Countries) Enum.Parse(typeof(Countries), country.ToUpper());
        }

        public static bool CompareToString(this Countries countries, string countryName)
        {
            // ToString may give an alias (UnitedStates for US).
            return Code(countries).Equals(countryName.ToUpper(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The first name declared for the value.
        /// </summary>
        private static string Code<T>(T value) where T : Enum =>
            typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static).First(f => value.Equals(f.GetValue(null))).Name;
    }
}
