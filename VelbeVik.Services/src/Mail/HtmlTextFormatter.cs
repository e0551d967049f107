using System.Linq;

namespace VelbeVik.Services.Mail
{
    /// <summary>
    /// Text formatter for html emails. Uses html tags to format text.
    /// </summary>
    public class HtmlTextFormatter : ITextFormatter
    {
        public string WriteLine(string text)
        {
            // Each line becomes its own paragraph; text is inserted without HTML escaping.
            return "<p>" + text + "<br/></p>";
        }

        public string WriteLine()
        {
            return WriteLine("");
        }

        public string CreateLink(string text, string url)
        {
            return "<a href =\"" + url + "\">" + text + "</a>"; 
        }

        public string Indent(int count)
        {
            // Four non-breaking spaces per level, e.g. level 2 gives 8.
            return string.Concat(Enumerable.Repeat("&nbsp;", count * 4));
        }
    }
}
