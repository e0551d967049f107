/*
 * Text helpers for lines, links and indentation, each returning a string for the caller to append.
 */
namespace VelbeVik.Services.Mail
{
    public interface ITextFormatter
    {
        string WriteLine(string text);

        string WriteLine();

        string CreateLink(string text, string url);

        string Indent(int count);
    }
}
