/*
 * Hosts a clipped RelativeLayout inside an interior view and overlays a thin update progress bar
 * that is driven by a DashboardPageViewModel. When the binding context becomes that view model,
 * the frame subscribes to its ProgressChanged event. Each event is handed to the main thread,
 * where the bar's animation, visibility and fill are set from the view model's update status and
 * the event's progress values. Layout places the interior below the header that the base class
 * measures and lays the bar over the interior's top edge. Cleanup releases the interior and
 * detaches both handlers.
 */
using System;
using System.Collections.Generic;
using VelbeVik.Controls.Buttons;
using VelbeVik.Controls.TopBar;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
using TopBarDynamicItem = VelbeVik.Controls.TopBar.TopBarDynamicItem;

namespace VelbeVik.Pages
{
    public class MainWindowFrame : SubViews.Base.BaseMainView
    {
        #region Constructor & Destructor

        public MainWindowFrame()
        {
            ContainerStack = new RelativeLayout
            {
                IsClippedToBounds = true,
                BackgroundColor = Colors.DashboardBackgroundColor()
            };
            _interior = new MainWindowFrameInterior(ContainerStack);

            Children.Add(_interior);

            BindingContextChanged += MainWindowFrameOnBindingContextChanged;

            _updatingProgressBar = new DashboardProgressBar {IsVisible = false};
            // The bar starts hidden and not animating, so nothing shows until the first progress
            // event turns it on.
            _updatingProgressBar.CancelAnimation();

            Children.Add(_updatingProgressBar);

            // This runs after the interior and the progress bar are added, so the top bar is
            // brought in front of both.
            MoveTopBarToTheFront();
        }
        #endregion Constructor & Destructor

        #region Controls
        public RelativeLayout ContainerStack { get; }
        #endregion Controls

        #region Fields
        readonly MainWindowFrameInterior _interior;
        private readonly DashboardProgressBar _updatingProgressBar;
        private DashboardPageViewModel _context;
        #endregion Fields

        #region Event Handling
        private void MainWindowFrameOnBindingContextChanged(object sender, System.EventArgs e)
        {
            // Any other kind of binding context leaves _context null, and progress events are then
            // ignored.
            _context = BindingContext as DashboardPageViewModel;
            if (_context != null)
            {
                _context.ProgressChanged += ContextOnProgressChanged;
            }
        }

        public void Cleanup()
        {
            _interior.Cleanup();

            BindingContextChanged -= MainWindowFrameOnBindingContextChanged;
            // The current BindingContext is read again here, so the handler is removed from
            // whichever view model is bound now.
            _context = BindingContext as DashboardPageViewModel;
            if (_context == null)
            {
                return;
            }

            _context.ProgressChanged -= ContextOnProgressChanged;
        }

        private void ContextOnProgressChanged(object sender,
            Services.Update.UpdateProgressEventsArgs updateProgressEventsArgs)
        {
                // Control changes are made on the main thread, because the event may be raised
                // from another thread.
                Device.BeginInvokeOnMainThread(() =>
                {

                    // The binding context can change between raising the event and running this
                    // block, so _context is checked again here.
                    if (_context == null)
                    {
                        return;
                    }

                    //Update progress bar
                    if (_context.UpdateStatus == Services.Update.Model.ContentStatus.UpdateRunning)
                    {
                        _updatingProgressBar.InitAnimation();
                    }
                    else if (_context.UpdateStatus == Services.Update.Model.ContentStatus.UpToDate)
                    {
                        _updatingProgressBar.CancelAnimation();
                    }

                    // Statuses other than running or up to date leave the animation as it was.
                    // Visibility comes only from the view model's flags.
                    _updatingProgressBar.IsActive = _context.IsDuringUpdate || _context.UpdateStatus == Services.Update.Model.ContentStatus.UpdateRunning;
                    _updatingProgressBar.IsVisible = _updatingProgressBar.IsActive;
                    MakeDirty();
                    ForceLayout();

                    // Positive infinity means the download size is unknown, so the bar shows an
                    // indeterminate state instead.
                    if (!double.IsPositiveInfinity(updateProgressEventsArgs.DownloadProgress))
                    {
                        _updatingProgressBar.IsUnknown = false;

                        //for backward compatibility
                        var safeDownloadProgress = updateProgressEventsArgs.DownloadProgress;
                        if (safeDownloadProgress > 1)
                        {
                            safeDownloadProgress = 1;
                        }

                        // This averages download progress and job progress. For example, a
                        // download value of 1.4 is clamped to 1; with jobs at 0.5 this gives (1 +
                        // 0.5) / 2 = 0.75.
                        var progress = (safeDownloadProgress + updateProgressEventsArgs.UpdateJobsProgress) / 2;

                        // The average is clamped to the range 0 to 1, which covers job progress
                        // values above 1 or below 0.
                        if (progress > 1)
                        {
                            progress = 1;
                        }
                        else if (progress < 0)
                        {
                            progress = 0;
                        }

                        _updatingProgressBar.Progress = progress;
                    }
                    else
                    {
                        _updatingProgressBar.IsUnknown = true;
                    }
                });
        }
        #endregion Event Handling

        #region Overrides of BaseLayout<RelativeLayout>

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var headerSize = base.OnGoodLayout(width, height, shouldLayout, measureConstraint);

            // The header height measured by the base becomes the top offset for both the interior
            // and the bar.
            var headery = headerSize.Height;
            height -= headerSize.Height;

            _interior.Layout(new Rectangle(0, headery, width, height));

            // The bar overlaps the top of the interior rather than pushing it down. When hidden,
            // it is laid out with zero height.
            _updatingProgressBar.Layout(_updatingProgressBar.IsVisible ?
                new Rectangle(0, headery, width, AppConstants.IsCompact ? 6 : 8) //6 for compact devices, 8 for regular
              : new Rectangle(0, headery, width, 0));

            return new Size(width, height);
        }


        #endregion

        public void SetSearchHeaderSafeArea(SafeArea safeArea)
        {
            // The interior may have no search header, and then the safe area is not applied.
            if (_interior?.GetSearchHeader() != null)
            {
                _interior.GetSearchHeader().SafeArea = safeArea;
            }
        }

        public void BindTopBarItems(IEnumerable<TopBarDynamicItem.TopBarItem> items)
        {
            _interior.BindTopBarItems(items);
        }
    }
}
