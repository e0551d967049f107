/*
 * Hosts the content download screen: a ContentDownloadLayout pinned to the top and a carousel of
 * welcome items filling the space below. When a ContentDownloadPageViewModel becomes the binding
 * context, the view builds the carousel pages and puts both progress bars into an indeterminate
 * active state. It then hands the view model's commands to the layout, subscribes to its progress,
 * failure, retry, cancel, ready and finish events, and starts the update. Each event handler
 * marshals its UI changes onto the main thread and turns the view model's numbers into clamped bar
 * values and button states.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.SubViews.InitialLoad.CarouselItems;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using Autofac;
using VelbeVik.Services.Language;
using DRAVEVIO.DRASALIN.Common.Helper;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.TaskManager;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.InitialLoad.ViewModels;
using VelbeVik.Utilities.Layout;
using VelbeVik.VmServices.UpdateApp;
using Xamarin.Forms;
namespace VelbeVik.SubViews.InitialLoad.Views
{
    /// <inheritdoc />
    /// <summary>
    /// ContentDownload ThemedContentView.
    /// </summary>
    public class ContentDownloadView : VelbeVik.Base.GenericView.ContentView
    {
        /// <summary>
        /// Guards the read-clamp-write of the download bar value in Context_progressChanged.
        /// </summary>
        private readonly object _lockObject;
        private ContentDownloadPageViewModel _context;
        private readonly ContentDownloadLayout _layout;
        private readonly SimpleAbsolute _mainLayout;
        private readonly ConnectCarouselView _carousel;
        private readonly IUserCurrentSettings _userCurrentSettings;

        public ContentDownloadView(ILanguageTranslationsService languageTranslationsService, IUserCurrentSettings userCurrentSettings)
        {
            _lockObject = new object();
            // If the translation service's language differs from the user's setting, its cache is
            // reloaded before any localized text is built.
            if (languageTranslationsService.LanguageCode != userCurrentSettings.Language)
            {
                languageTranslationsService.ReloadCache();
            }
            BackgroundColor = Colors.BackgroundColor();
            _userCurrentSettings = userCurrentSettings;
            _mainLayout = new SimpleAbsolute()
            {
                BackgroundColor = Colors.BackgroundColor()
            };
            _layout = new ContentDownloadLayout()
            {
                BackgroundColor = Colors.BackgroundColor()
            };
            // The layout is added before the carousel; LayoutChildren later places the carousel
            // directly below the layout's measured height.
            _mainLayout.Children.Add(_layout);
            _carousel = new ConnectCarouselView()
            {
                BackgroundColor = Colors.BackgroundColor()
            };
            _mainLayout.Children.Add(_carousel);
            Content = _mainLayout;
            BindingContextChanged += ContentDownloadView_BindingContextChanged;
        }

        private void ContentDownloadView_BindingContextChanged(object? sender, EventArgs e)
        {
            // Any other kind of binding context leaves _context null, and nothing is wired.
            _context = BindingContext as ContentDownloadPageViewModel;

            if (_context != null)
            {
                List<View> xamlViews = new();
                WelcomePageCarouselTemplateSelector selector = new WelcomePageCarouselTemplateSelector();
                foreach (object data in _context.CarouselItems)
                {
                    // Each carousel item gets a view from the template selector. Items whose
                    // template is missing, or does not create a View, are skipped.
                    View? p = (selector.SelectTemplate(data, null)?.CreateContent()) as View;
                    if (p != null)
                    {
                        p.BindingContext = data;
                        xamlViews.Add(p);
                    }
                }
                _carousel.ItemsView = xamlViews;
                _carousel.StartAutoScroll();
                // Both bars start indeterminate and active until the first progress event gives
                // them a value.
                _layout.Progress.IsUnknown = true;
                _layout.Progress.IsActive = true;

                _layout.UpdateJobProgress.IsUnknown = true;
                _layout.UpdateJobProgress.IsActive = true;

                _layout.CancelCommand = _context.CancelCommand;
                _layout.RetryCommand = _context.RetryCommand;
                _layout.CloseCommand = _context.CloseCommand;

                // Handlers are attached before StartUpdate, so events raised as soon as the update
                // begins are not missed.
                _context.ProgressChanged += Context_progressChanged;
                _context.UpdateJobProgressChanged += Context_updateJobProgressChanged;
                _context.UpdateFailed += Context_updateFailed;
                _context.RetryUpdate += Context_retryUpdate;
                // Auto-scroll is stopped from the raising thread, while the cancel button text is
                // changed on the main thread.
                _context.Cancelling += (_, _) =>
                {
                    _carousel.StopAutoScroll();

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        _layout.CancelButtonText = "Alert_UpdateProcess_Cancelling".Localize();
                    });
                };
                _context.DataReady += Context_dataReady;
                _context.DownloadFinished += (_, _) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        _carousel.StopAutoScroll();
                        _layout.Progress.CancelAnimation();
                        _layout.UpdateJobProgress.CancelAnimation();

                        // On finish, the update request service is resolved and told OnSleep. It
                        // is started again only on Android when the user's country matches the mx
                        // entry.
                        IUpdateAppRequestService requestService = Resolver.Resolve<IUpdateAppRequestService>();
                        requestService.OnSleep();
                        if ((Countries.mx.CompareToString(_userCurrentSettings.Country) && Device.RuntimePlatform == Device.Android))
                        {
                            requestService.Start();
                        }
                    });
                };
                _context.StartUpdate();
            }
        }

        private void Context_retryUpdate(object? sender, EventArgs e)
        {
            // The UI reset for a retry is queued to the main thread. StartUpdate below does not
            // wait for that reset to run.
            Device.BeginInvokeOnMainThread(() =>
            {
                _layout.Progress.IsUnknown = true;
                _layout.Progress.IsActive = true;

                _layout.UpdateJobProgress.IsUnknown = true;
                _layout.UpdateJobProgress.IsActive = true;

                _layout.HideRetryButtons();
                _layout.ExceptionTryCloseTextVisible = false;
                ForceLayout();
            });
            _context = BindingContext as ContentDownloadPageViewModel;

            if (_context != null)
            {
                // The retry runs through TaskManager.Run, and IsDuringRetry is cleared only after
                // StartUpdate completes.
                TaskManager.Run(async () =>
                {
                    await _context.StartUpdate();
                    _context.IsDuringRetry = false;
                });

            }
        }

        private void Context_updateFailed(object? sender, EventArgs e)
        {
            // On failure, both bars become determinate and inactive, and the retry/close pair plus
            // the failure message are shown. The percentage labels stay visible because the retry
            // flag forces them on.
            Device.BeginInvokeOnMainThread(() =>
            {
                _layout.Progress.IsUnknown = false;
                _layout.Progress.IsActive = false;

                _layout.UpdateJobProgress.IsUnknown = false;
                _layout.UpdateJobProgress.IsActive = false;

                _layout.ShowRetryButtons();
                _layout.ExceptionTryCloseTextVisible = true;
                ForceLayout();
            });
        }

        private void Context_dataReady(object? sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Once data is ready, the cancel button shows the localized ready text.
                _layout.CancelButtonText = "WelcomePage_Ready"
                    .Localize();
            });
        }

        private void Context_progressChanged(object? sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _layout.Progress.IsActive = true;
                // A positive-infinite progress leaves the bar indeterminate and keeps its last
                // value. A progress of zero or below is also shown as indeterminate.
                if (!double.IsPositiveInfinity(_context!.DownloadInformation.Progress))
                {
                    _layout.Progress.IsUnknown = _context.DownloadInformation.Progress <= 0;
                    lock (_lockObject)
                    {
                        // The value is clamped to [0, 1]: 1.2 becomes 1 and -0.1 becomes 0.
                        var currentProgress = _context.DownloadInformation.Progress;
                        if (currentProgress > 1)
                        {
                            currentProgress = 1;
                        }
                        else if (currentProgress < 0)
                        {
                            currentProgress = 0;
                        }
                        _layout.Progress.Progress = currentProgress;
                    }

                }
                else
                {
                    _layout.Progress.IsUnknown = true;
                }
                // Called after the bar value is set, because DownloadProgressChanged reads
                // Progress.Progress to decide the remaining-time text.
                _layout.DownloadProgressChanged(_context.DownloadInformation.BytesDownloaded, _context.DownloadInformation.TotalSizeInBytes);
            });
        }


        private void Context_updateJobProgressChanged(object? sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _layout.UpdateJobProgress.IsActive = true;
                _layout.UpdateJobProgress.IsUnknown = false;
                // The bar and job text change only when job progress exists and CompletedJobs is
                // not positive infinity. Otherwise just the activity state changes.
                if (_context.UpdateJobProgress != null && !double.IsPositiveInfinity(_context.UpdateJobProgress.CompletedJobs))
                {
                    _layout.UpdateJobLabelText = _context.CurrentUpdateJob;
                    // Zero completed jobs maps to 0 without dividing. Otherwise CalculateProgress
                    // gives the clamped ratio and may also disable cancelling.
                    _layout.UpdateJobProgress.Progress = _context.UpdateJobProgress.CompletedJobs == 0 ? 0 : CalculateProgress();
                }
                _layout.DownloadProgressChanged(_context.DownloadInformation.BytesDownloaded, _context.DownloadInformation.TotalSizeInBytes);
            });
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The main layout fills the view minus the bottom safe area.
            _mainLayout.Layout(new Rectangle(0, 0, width, height - SafeArea.Bottom));
            int nextY = 0;

            // The layout is measured with only the width fixed, and its height is cut to an int.
            // The carousel then starts exactly at that height.
            Size size = _layout.GoodMeasure(width, double.PositiveInfinity, MeasureConstraint.Width);
            _layout.Layout(new Rectangle(0, nextY, width, (int)size.Height));
            nextY += (int)size.Height;

            try
            {
                // The carousel takes the rest of the height, minus the safe area and one content
                // margin at the bottom.
                _carousel.Layout(new Rectangle(0, nextY, width, height - SafeArea.Bottom - nextY - AppConstants.ContentMargin));
            }
            catch (ArgumentOutOfRangeException)
            {
                // I'm just going to ignore this exception because occoured only one time and I can't reproduce
            }
            
        }

        private double CalculateProgress()
        {
            // Completed over total jobs as a double, e.g. 3 of 4 gives 0.75. The result is clamped
            // to [0, 1].
            double progress = (double)_context!.UpdateJobProgress!.CompletedJobs / _context.UpdateJobProgress.TotalJobs;
            if (progress > 1)
            {
                return 1;
            }
            else if (progress < 0)
            {
                return 0;
            }
            // Reached only for ratios already within [0, 1]. A clamped ratio returns before this
            // point and never triggers the cancel lock.
            DisableCancelButton(progress);
            return progress;
        }

        private void DisableCancelButton(double progress)
        {
            // For an update started from settings, cancelling is locked once exactly 2 jobs are
            // completed. Otherwise it is locked once the ratio passes 0.8, e.g. 9 of 10 gives 0.9.
            if (_context!.IsUpdateFromSettings)
            {
                if (_context.UpdateJobProgress!.CompletedJobs != 2)
                {
                    return;
                }
            }
            else
            {
                if (progress <=0.8)
                {
                    return;
                }
            }
            // Queued to the main thread again, so the lock runs after the current UI update has
            // finished.
            Device.BeginInvokeOnMainThread(() =>
            {
                _layout.DisableCancelButton();
            });
        }
    }
}
