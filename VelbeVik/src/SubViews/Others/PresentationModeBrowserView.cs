/*
 * Displays a presentation document in an offline browser built for the runtime platform and keeps
 * its scroll position in step with PresentationModeBrowserViewModel. Each binding to such a model
 * resolves a MediaViewModel, shows the document's Gid, builds a new browser and puts its viewer in
 * place of any earlier one. The model pushes positions to the browser through ScrollChanged and
 * reads the browser's current position through GetScrollPositionFunc.
 */
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Base.GenericView;
using VelbeVik.Pages.Browser;
using VelbeVik.SubViews.Base;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Others
{
    public class PresentationModeBrowserView : ContentBase
    {
        private readonly FullLayout _fullLayout;
        private IOfflineBrowser _offlineBrowser;
        private MediaViewModel _mediaViewModel;
        
        public PresentationModeBrowserView()
        {
            _fullLayout = new FullLayout();
            Content = _fullLayout;
        }
        
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            
            // Other contexts leave the current browser in place.
            if (!(BindingContext is PresentationModeBrowserViewModel context))
                return;

            _mediaViewModel = Resolver.Resolve<MediaViewModel>();
            _mediaViewModel.ShowFile(context.LocalDocument.Gid);

            var browserFactory = new BrowserFactory(_mediaViewModel, Device.RuntimePlatform);
            _offlineBrowser = browserFactory.CreateBrowser();
            _fullLayout.Children.Clear();
            _fullLayout.Children.Add(_offlineBrowser.ContentViewer);

            // Reports 0 when no browser exists.
            context.GetScrollPositionFunc = () => _offlineBrowser?.ScrollPosition ?? 0;
            
            // Applies the position the model restored before binding.
            _offlineBrowser.ScrollPosition = context.ScrollPosition;

            context.ScrollChanged += (s, e) =>
            {
                _offlineBrowser.ScrollPosition = context.ScrollPosition;
            };
        }
    }
}
