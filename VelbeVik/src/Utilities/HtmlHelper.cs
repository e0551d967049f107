/*
 * Returns the text of the first HTML title element, matched case-insensitively and with leading
 * whitespace skipped. With no title it returns an empty string.
 */
using System.Text.RegularExpressions;

namespace VelbeVik.Utilities
{
    public static class HtmlHelper
    {
        public static string GetTitleFromHtml(string html)
        {
            var match = Regex.Match(html, @"\<title\b[^>]*\>\s*(?<Title>[\s\S]*?)\</title\>", RegexOptions.IgnoreCase);
            return match.Groups["Title"].Value;
        }
    }
}
