/*
 * Writes a navigation element and its whole subtree into a mail body. FormatBody stores the
 * formatter, clears the shared builder and starts a depth-first walk. Each node writes an indented
 * header and title, its description only at the top level, its link, then its reloaded children,
 * and finally a blank line. Indentation grows with depth through the formatter, and a null element
 * yields an empty body.
 */
using System;
using System.Linq;
using System.Text;
using VelbeVik.Services.Navigation;

namespace VelbeVik.Services.Mail
{
    public class NavigationElementMailAdapter : IMailComposerAdapter
    {
        private readonly NavigationElement _element;
        private readonly StringBuilder _builder;
        private readonly INavigationElementService _navigationElementService;
        private ITextFormatter _bodyFormatter;

        public NavigationElementMailAdapter(NavigationElement element, INavigationElementService navigationElementService)
        {
            _element = element;
            _navigationElementService = navigationElementService;
            _builder = new StringBuilder();
        }
        
        public string Title => _element == null ? string.Empty : _element.Title;

        public string FormatBody(ITextFormatter formatter)
        {
            _bodyFormatter = formatter ?? throw new ArgumentException(nameof(formatter));

            // Cleared so repeated calls on one adapter don't stack up earlier bodies.
            _builder.Clear();
            CreateBody(_element);

            return _builder.ToString();
        }

        private void CreateBody(NavigationElement element, int recursionLevel = 0)
        {
            if (element == null) return;

            AppentHeader(element, recursionLevel);
            if (recursionLevel == 0) AppendDescription(element, recursionLevel);
            AppendLink(element, recursionLevel);

            // Reloads the children from storage, replacing whatever SubItems held, so the walk
            // follows the stored tree and the element itself is changed as a side effect.
            _navigationElementService.FillSubItems(element);

            foreach (var subElement in element.SubItems)
            {
                CreateBody(subElement, recursionLevel + 1);
            }

            // With the plain formatter, a root holding one child that has no link writes the
            // root's lines, then four spaces before each of the child's lines, then one blank line
            // for the child and one for the root.
            AppendEmpty();
        }

        private void AppentHeader(NavigationElement element, int recursionLevel)
        {
            _builder.Append(_bodyFormatter.Indent(recursionLevel));
            // Only root keys known to GetLocalizedTitle produce text; other keys still write an
            // empty, indented line. ContentItem must be set on every node, since it is read here
            // without a check.
            _builder.Append(_bodyFormatter.WriteLine(RootElementNames.GetLocalizedTitle(element.ContentItem.Key)));
            _builder.Append(_bodyFormatter.Indent(recursionLevel));
            _builder.Append(_bodyFormatter.WriteLine(element.ContentItem.Title));
        }

        private void AppendDescription(NavigationElement element, int recursionLevel)
        {
            if (string.IsNullOrEmpty(element.ContentItem.Description)) return;

            _builder.Append(_bodyFormatter.Indent(recursionLevel));
            _builder.Append(_bodyFormatter.WriteLine(element.ContentItem.Description));
        }

        private void AppendLink(NavigationElement element, int recursionLevel)
        {
            if (string.IsNullOrEmpty(element.ContentLink)) return;

            _builder.Append(_bodyFormatter.Indent(recursionLevel));
            var link = _bodyFormatter.CreateLink(element.ContentLink, element.ContentLink);
            _builder.Append(_bodyFormatter.WriteLine(link));
        }

        private void AppendEmpty()
        {
            _builder.Append(_bodyFormatter.WriteLine());
        }
    }
}
