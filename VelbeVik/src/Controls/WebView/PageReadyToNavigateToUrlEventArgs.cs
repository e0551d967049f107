/*
 * Event data that pairs a target Uri with a sequence of URL strings in UrlsToCleanCacheFrom; the
 * constructor sets both, and both stay settable.
 */
using System;
using System.Collections.Generic;

namespace VelbeVik.Controls.WebView
{
    public class PageReadyToNavigateToUrlEventArgs : EventArgs
    {
        public Uri Uri { get; set; }
        public IEnumerable<string> UrlsToCleanCacheFrom { get; set; }

        public PageReadyToNavigateToUrlEventArgs(Uri uri, IEnumerable<string> urlsToCleanCacheFrom)
        {
            Uri = uri;
            UrlsToCleanCacheFrom = urlsToCleanCacheFrom;
        }
    }
}
