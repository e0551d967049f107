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
            var code = typeof(Languages).GetFields(BindingFlags.Public | BindingFlags.Static).First(f => languages.Equals(f.GetValue(null))).Name;
            return code.Equals(languageName.ToUpper(), StringComparison.OrdinalIgnoreCase);
        }

        public static Countries ConvertStringToCountry(this string country)
        {
            // Throws for a null name or one that is not a Countries member; the match ignores the
            // input's case only because it is upper-cased first.
            return (Countries) Enum.Parse(typeof(Countries), country.ToUpper());
        }

        public static bool CompareToString(this Countries countries, string countryName)
        {
            // The code is the first name declared for the value: ToString may give an alias
            // (UnitedStates for US).
            var code = typeof(Countries).GetFields(BindingFlags.Public | BindingFlags.Static).First(f => countries.Equals(f.GetValue(null))).Name;
            return code.Equals(countryName.ToUpper(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
