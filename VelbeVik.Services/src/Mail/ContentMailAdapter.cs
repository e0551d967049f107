using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Navigation;
using System;
using static System.String;

namespace VelbeVik.Services.Mail
{
    /// <summary>
    /// Mail adapter for content view with hierarchy (like My Products)
    /// </summary>
    public class ContentMailAdapter : IMailComposerAdapter
    {
        /// <summary>
        /// All formatting is delegated to the navigation adapter built from the item's navigation
        /// element.
        /// </summary>
        private readonly NavigationElementMailAdapter _inner;

        public ContentMailAdapter(ContentItem.ContentItem contentItem, INavigationElementService navigationElementService)
        {
            // Get may return null when the key is missing; the inner adapter then writes an empty
            // body and Title is empty.
            var navigationElement = navigationElementService.Get(contentItem.Key);
            _inner = new NavigationElementMailAdapter(navigationElement, navigationElementService);
        }

        public string Title => _inner.Title;

        public string FormatBody(ITextFormatter formatter)
        {
            return _inner.FormatBody(formatter);
        }
    }
}
