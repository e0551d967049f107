/*
 * Turns each character of a string into its first Pinyin reading, formatted according to
 * HanyuPinyinOutputFormat. The reading table is parsed from the embedded resource once, on first
 * use, through a Lazy. If the resource is missing the table is empty, so every character is copied
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace VelbeVik.Services.Label.Pinyin
{
    /// <summary>
    /// Writes Chinese characters as Hanyu Pinyin syllables. The readings come from the embedded
    /// table unicode_to_hanyu_pinyin.txt, one line per character: "4E00 (yi1,yi2)"; the first
    /// reading is used. Characters without a reading are copied unchanged.
    /// </summary>
    public static class PinyinHelper
    {
        private const string TableResource = "VelbeVik.Services.Label.Pinyin.unicode_to_hanyu_pinyin.txt";

        private static readonly Lazy<Dictionary<char, string>> Table = new Lazy<Dictionary<char, string>>(LoadTable);

        public static string ToHanyuPinyinString(string str, HanyuPinyinOutputFormat outputFormat, string separate)
        {
            var result = new StringBuilder();
            // The separator follows every translated character except the last character of the
            // string, even when an untranslated one comes next. Two readable characters followed
            // by "A", with "-" as the separator, give "r1-r2-A".
            for (var i = 0; i < str.Length; i++)
            {
                if (Table.Value.TryGetValue(str[i], out var reading))
                {
                    result.Append(Format(reading, outputFormat));
                    if (i < str.Length - 1)
                        result.Append(separate);
                }
                else
                {
                    result.Append(str[i]);
                }
            }

            return result.ToString();
        }

        private static string Format(string reading, HanyuPinyinOutputFormat format)
        {
            // Tone digits are removed first, then the ü spelling is applied. For example, "lu:4"
            // becomes "lu:", then "lv" with WITH_V, "lü" with WITH_U_UNICODE, or stays "lu:" with
            // WITH_U_AND_COLON.
            if (format.ToneType == HanyuPinyinToneType.WITHOUT_TONE)
                reading = Regex.Replace(reading, "[1-5]", string.Empty);
            if (format.VCharType == HanyuPinyinVCharType.WITH_V)
                reading = reading.Replace("u:", "v");
            else if (format.VCharType == HanyuPinyinVCharType.WITH_U_UNICODE)
                reading = reading.Replace("u:", "ü");
            // Any CaseType other than "UPPERCASE" leaves the reading in the case it was stored.
            return format.CaseType == "UPPERCASE" ? reading.ToUpperInvariant() : reading;
        }

        private static Dictionary<char, string> LoadTable()
        {
            var table = new Dictionary<char, string>();
            using (var stream = typeof(PinyinHelper).Assembly.GetManifestResourceStream(TableResource))
            {
                if (stream == null)
                    return table;
                using (var reader = new StreamReader(stream))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Keeps only the text before the first comma or closing parenthesis. Lines
                        // that do not start with four hex digits are skipped, and a later line for
                        // the same character overwrites an earlier one.
                        var match = Regex.Match(line, @"^([0-9A-Fa-f]{4})\s+\(([^,)]+)");
                        // Entries whose first reading is "none0" are left out, so those characters
                        // are copied unchanged.
                        if (match.Success && match.Groups[2].Value != "none0")
                            table[(char)Convert.ToInt32(match.Groups[1].Value, 16)] = match.Groups[2].Value;
                    }
                }
            }

            return table;
        }
    }
}
