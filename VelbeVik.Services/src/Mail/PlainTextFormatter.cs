/*
 * Plain-text formatting: lines end with a newline, links are the URL alone with spaces written as
 * %20, and each indent level is four spaces, so Indent(2) gives eight spaces and a negative count
 * gives none.
 */
using System;
using System.Linq;

namespace VelbeVik.Services.Mail
{
    public class PlainTextFormatter : ITextFormatter
    {
        public string WriteLine(string text)
        {
            return text + '\n';
        }

        public string WriteLine()
        {
            return '\n'.ToString();
        }

        public string CreateLink(string text, string url)
        {
            return url.Replace(" ", "%20");
        }

        public string Indent(int count)
        {
            if (count < 0) return string.Empty;
            char[] content = Enumerable.Repeat(' ', 4 * count).ToArray();
            return new String(content);
        }
    }
}
