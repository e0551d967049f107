/*
 * Removes every character except digits and plus signs from a phone number, so "+1 (555) 010"
 * becomes "+1555010".
 */
using System.Text.RegularExpressions;

namespace VelbeVik.Utilities
{
    public static class PhoneHelper
    {
        public static string SanitizeNumber(string number)
        {
            var regex = new Regex(@"[^\d\+]");
            return regex.Replace(number, string.Empty);
        }
    }
}
