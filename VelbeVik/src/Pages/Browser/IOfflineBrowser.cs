/*
 * Internal members for a browser: a content View and a read-write float scroll position.
 */
using Xamarin.Forms;

namespace VelbeVik.Pages.Browser
{
    internal interface IOfflineBrowser
    {
        View ContentViewer { get; }
        float ScrollPosition { get; set; }
    }
}
