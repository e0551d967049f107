/*
 * Chooses which offline browser shows a document, based on its media type and the platform name
 * passed in. The constructor validates the view model and resolves the file support service.
 * CreateBrowser then switches on the media type and hands off to a helper for that type. Each
 * helper reads DocumentSource, FilePath or the whole context. Any type not listed, and AR files
 * the service does not report as supported, fall back to ExternalBrowser.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using VelbeVik.Services.Browser;
using VelbeVik.Services.Browser.Model;
using System;
using Xamarin.Forms;


namespace VelbeVik.Pages.Browser
{
    internal class BrowserFactory
    {
        private readonly MediaViewModel _context;
        private readonly IFileSupportInfoService _fileSupportInfoService;
        private readonly string _platform;
        private bool _createdByUser;

        public BrowserFactory(MediaViewModel context, string platform)
        {
            // Runs before any field is set, so a null context, or one missing its media type,
            // source or path, throws here and no factory is built.
            CheckContext(context);
            _context = context;
            _platform = platform;
            _fileSupportInfoService =
                DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<IFileSupportInfoService>();
        }

        public IOfflineBrowser CreateBrowser()
        {
            // Example: Doc on iOS returns OfflineWebViewBrowser, while Doc on any other platform
            // returns ExternalBrowser.
            switch (MediaType)
            {
                case MediaType.Pdf:
                    return CreatePdfBrowser();
                case MediaType.HTML:
                    return CreateWebBrowser();
                case MediaType.Urz:
                case MediaType.Doc:
                case MediaType.Xls:
                case MediaType.Ppt:
                case MediaType.Rtf:
                case MediaType.Txt:
                    return CreateUniversalBrowser();
                case MediaType.Ar:
                    return _fileSupportInfoService.CheckSupportForFile(MediaType) == SupportFileInfo.Supported
                        ? new ArFileBrowser(_context.FilePath)
                        : new ExternalBrowser(_context);
                default:
                    return new ExternalBrowser(_context);
            }
        }

        /// <summary>
        /// Reading Value cannot throw here because CheckContext rejected any context whose
        /// DocumentMedia has no value.
        /// </summary>
        private MediaType MediaType { get { return _context.DocumentMedia.Value; } }
        private string FilePath { get { return _context.FilePath; } }
        private WebViewSource DocumentSource { get { return _context.DocumentSource; } }

        private IOfflineBrowser CreatePdfBrowser()
        {
            // PDFs open inline only on iOS, in a web view, and on UWP, in PdfCustomBrowser, which
            // takes the file path rather than the source. Other platforms get ExternalBrowser.
            if (_platform == Device.iOS) 
            {
                return new OfflineWebViewBrowser(DocumentSource);
            }
            if (_platform == Device.UWP)
            {
                return new PdfCustomBrowser(FilePath);
            }
            return new ExternalBrowser(_context);
        }

        private IOfflineBrowser CreateWebBrowser()
        {
            if (_platform == Device.iOS) 
            {
                return new OfflineWebViewBrowser(DocumentSource);
            }
            // HTML never falls back to ExternalBrowser; platforms other than iOS use
            // GenericWebViewBrowser.
            return new GenericWebViewBrowser(DocumentSource);
        }

        private IOfflineBrowser CreateArBrowser()
        {
            return new ArFileBrowser(FilePath);
        }

        private IOfflineBrowser CreateUniversalBrowser()
        {
            if (_platform == Device.iOS)
            {
                return new OfflineWebViewBrowser(DocumentSource);
            }
            return new ExternalBrowser(_context);
        }

        private void CheckContext(MediaViewModel context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            _createdByUser = context.IsCreatedByUser;
            if (!context.DocumentMedia.HasValue)
            {
                throw new ArgumentException("DocumentMediaType");
            }
            if (context.DocumentSource == null)
            {
                throw new ArgumentException("DocumentSource");
            }
            if (string.IsNullOrEmpty(context.FilePath))
            {
                throw new ArgumentException("FilePath");
            }
        }
    }
}
