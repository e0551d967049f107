/*
 * Formats an amount and a currency symbol, using the user's culture for symbol placement, decimal
 * digits and separators.
 */
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services;
using VelbeVik.Services.Interfaces;
using System.Globalization;

namespace VelbeVik.Utilities
{
    public class PriceHelper
    {
        public static string GetFormattedPrice(double amount, string currency)
        {         
            var userSettings = Resolver.Resolve<IUserCurrentSettings>();
            NumberFormatInfo nfi = userSettings.CultureInfo.NumberFormat;
            string fullPatter = null;
            // NumberFormatInfo limits CurrencyPositivePattern to 0 through 3. Pattern 0 puts the
            // symbol first and 1 puts it last; 2 and 3 do the same with a space between.
            switch (nfi.CurrencyPositivePattern) {
                case 0:
                    // $1.0
                    fullPatter = "{0}{1:N" + nfi.CurrencyDecimalDigits.ToString() + "}";
                    break;
                case 1:
                    // 1.0$
                    fullPatter = "{1:N" + nfi.CurrencyDecimalDigits.ToString() + "}{0}";
                    break;
                case 2:
                    // $ 1.0
                    fullPatter = "{0} {1:N" + nfi.CurrencyDecimalDigits.ToString() + "}";
                    break;
                case 3:
                    // 1.0 $
                    fullPatter = "{1:N" + nfi.CurrencyDecimalDigits.ToString() + "} {0}";
                    break;
                
            }            
            // The culture passed here supplies the group and decimal separators; the currency text
            // is inserted unchanged.
            return string.Format(userSettings.CultureInfo, fullPatter, currency, amount);
        }
    }
}
