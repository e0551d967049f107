/*
 * Presents a PDF file path through the IOfflineBrowser interface by wrapping a
 * PdfCustomOfflineView whose bindable FilePath and ScrollPosition mirror the wrapper's own
 * properties. The path-taking constructor creates the view, and both wrapper properties read and
 * write straight through to it; the view holds only the two values and draws nothing itself.
 */
using System.IO;
using VelbeVik.Controls;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using Plugin.Settings;
using Xamarin.Forms;

namespace VelbeVik.Pages.Browser
{
    public class PdfCustomBrowser : IOfflineBrowser
    {
        private string _filePath;

        /// <summary>
        /// ContentViewer stays null after this constructor, so the FilePath setter and
        /// ScrollPosition can only be used on instances built with a path.
        /// </summary>
        public PdfCustomBrowser()
        {

        }
        public PdfCustomBrowser(string filePath)
        {
            _filePath = filePath;
            ContentViewer = new PdfCustomOfflineView { FilePath = _filePath };
        }

        public string FilePath
        {
            get { return _filePath; }
            set
            {
                _filePath = value;
                ((PdfCustomOfflineView)ContentViewer).FilePath = _filePath;
            }
        }

        public float ScrollPosition
        {
            get
            {
                return ((PdfCustomOfflineView)ContentViewer).ScrollPosition;
            }
            set
            {
                ((PdfCustomOfflineView)ContentViewer).ScrollPosition = value;
            }
        }

        public View ContentViewer { get; private set; }
    }

    public class PdfCustomOfflineView : View
    {
        
        /// <summary>
        /// Defaults to null and flows one way, from source to target, when bound.
        /// </summary>
        public static BindableProperty FilePathProperty =
            BindableProperty.Create(nameof(FilePath), typeof(string), typeof(PdfCustomOfflineView), null,
                BindingMode.OneWay);

        public string FilePath
        {
            get { return (string)GetValue(FilePathProperty); }
            set { SetValue(FilePathProperty, value); }
        }

        /// <summary>
        /// Defaults to 0f; the getter unboxes straight to float, so only float values fit.
        /// </summary>
        public static BindableProperty ScrollPositionProperty =
            BindableProperty.Create(nameof(ScrollPosition), typeof(float), typeof(PdfCustomOfflineView), 0f,
                BindingMode.OneWay);
        public float ScrollPosition
        {
            get { return (float)GetValue(ScrollPositionProperty); }
            set { SetValue(ScrollPositionProperty, value); }
        }
    }
}
