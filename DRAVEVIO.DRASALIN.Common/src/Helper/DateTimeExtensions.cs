using System;
using System.Globalization;

namespace DRAVEVIO.DRASALIN.Common.Helper
{
    /// <summary>
    /// ToString that gives an empty text instead of throwing on a bad format.
    /// </summary>
    public static class DateTimeExtensions
    {
        public static string SafeToString(this DateTime value, string format, IFormatProvider provider = null)
        {
            try
            {
                return value.ToString(format, provider);
            }
            catch (FormatException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Empty for null.
        /// </summary>
        public static string SafeToString(this DateTime? value, string format, IFormatProvider provider = null)
        {
            return value.HasValue ? value.Value.SafeToString(format, provider) : string.Empty;
        }

        public static string SafeToString(this TimeSpan value, string format)
        {
            try
            {
                return value.ToString(format);
            }
            catch (FormatException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The date as the user's culture writes it in short form, e.g. "13/12/2026".
        /// </summary>
        public static string DateTimeToConnectCultureInfoString(this DateTime value, CultureInfo culture)
        {
            return value.ToString("d", culture ?? CultureInfo.CurrentCulture);
        }
    }
}
