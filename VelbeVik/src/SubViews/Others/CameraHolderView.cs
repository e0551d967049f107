/*
 * Holds the scanner inside an OverlayLayout and swaps it for a centered no-camera message,
 * depending on IFullscreenChecker. The constructor adds both children. Each layout pass then keeps
 * only the child that applies and gives it the full rectangle. SetOverlayView and SetLayoutContent
 * forward to the OverlayLayout, so the overlay and scanner are kept while the message is shown.
 */
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Base;
using VelbeVik.Utilities;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;
using AbsoluteLayout = VelbeVik.SubViews.Base.AbsoluteLayout;

namespace VelbeVik.SubViews.Others
{
    public class CameraHolderView : AbsoluteLayout
    {
        private readonly IFullscreenChecker _fullscreenChecker;
        private readonly OverlayLayout _layout;
        private readonly NoCameraInformationView _noCameraInformationView;

        public CameraHolderView()
        {
            _fullscreenChecker = Resolver.Resolve<IFullscreenChecker>();
            
            _layout = new OverlayLayout();
            _noCameraInformationView = new NoCameraInformationView();
            
            Children.Add(_layout);
            Children.Add(_noCameraInformationView);
        }

        public void SetOverlayView(BarcodeScannerOverlay overlay)
        {
            _layout.OverlayView = overlay;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var rect = new Rectangle(x, y, width, height);
            
            // Checked on every layout pass, so a change in fullscreen state takes effect at the
            // next layout.
            if (_fullscreenChecker.Check())
            {
                Children.Remove(_noCameraInformationView);
                Children.Add(_layout);
                _layout.Layout(rect);
            }
            else
            {
                Children.Remove(_layout);
                Children.Add(_noCameraInformationView);
                _noCameraInformationView.Layout(rect);
            }
        }

        public void SetLayoutContent(ZXingScannerView scannerView)
        {
            _layout.Content = scannerView;
        }
    }
}
