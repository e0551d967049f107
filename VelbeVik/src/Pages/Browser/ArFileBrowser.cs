/*
 * Wraps a file path as an offline browser whose content view is a new ArContentViewer pointed at
 * that path.
 */
using VelbeVik.Browser;
using Xamarin.Forms;


namespace VelbeVik.Pages.Browser
{
    public class ArFileBrowser : IOfflineBrowser

    {
        public ArFileBrowser(string path)
        {
            Path = path;
        }

        public View ContentViewer => new ArContentViewer
        {
            FilePath = Path
        };

        public float ScrollPosition { get; set; }
        public string Path { get; }
    }
}
