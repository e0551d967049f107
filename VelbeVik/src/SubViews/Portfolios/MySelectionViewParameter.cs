/*
 * Carries the portfolio content for the selection view and whether a document opens on back. A
 * single item is wrapped in a one-element array, so both constructors expose Content as a
 * sequence.
 */
using VelbeVik.Services.Portfolio;
using System.Collections.Generic;

namespace VelbeVik.SubViews.Portfolios
{
    public class MySelectionViewParameter
    {
        public IEnumerable<PortfolioContentBO> Content { get; }

        public bool OpenDocumentOnBack { get; }

        public MySelectionViewParameter(PortfolioContentBO content, bool openDocumentOnBack = false)
        {
            Content = new[] { content };

            OpenDocumentOnBack = openDocumentOnBack;
        }

        public MySelectionViewParameter(IEnumerable<PortfolioContentBO> content, bool openDocumentOnBack = false)
        {
            Content = content;

            OpenDocumentOnBack = openDocumentOnBack;
        }
    }
}
