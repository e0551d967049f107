/*
 * Shows the menu bar above either a download progress panel or the downloaded media's viewer,
 * driven by events from the bound MediaViewModel. Binding to a view model subscribes to those
 * events. Progress reports update the bar and the percentage, size and remaining-time labels. The
 * document-source event hides the panel and creates the viewer through BrowserFactory. Title
 * changes go to the menu, and closing stops the bar's animation. Layout reads ProgressBarsVisible
 * to choose between the centered panel and a viewer that fills the space below the menu. On iOS, a
 * WebView viewer also drives the menu's back and forward buttons.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using System;
using Xamarin.Forms;
using WebView = Xamarin.Forms.WebView;

namespace VelbeVik.Pages.Browser
{
    internal class MediaPresenter : TileButtonBase2
    {
        private readonly OfflineBrowserMenu _menu;
        /// <summary>
        /// This stays null until InitBrowser creates a viewer, and layout skips it while it is
        /// null.
        /// </summary>
        private View _mediaViewer;

        private ExtendedLabel _loadingDataLabel;
        private ExtendedLabel _sizeDescriptionLabel;
        private ExtendedLabel _timeDescriptionLabel;
        private ExtendedLabel _progressPercentLabel;
        private ExtendedLabel _sizeLabel;
        private ExtendedLabel _remainingLabel;

        private DateTime _remainingTimeNextRefresh;
        private readonly int _remainingTimeRefreshIntervalInSeconds;
        private DateTime? _downloadStartTime;

        private ConnectProgressBar _progress;
        /// <summary>
        /// This flag is false until the WebView's first Navigating event, so the first load shows
        /// no back arrow.
        /// </summary>
        private bool _secondPageOpen;
        private bool _progressBarsVisible;
        private readonly NoRoundFrame _statusBarBackground;
        private WebView _webViewController;

        public MediaPresenter()
        {
            // The next refresh starts at the current time, so the first progress report already
            // passes the throttle check.
            _remainingTimeRefreshIntervalInSeconds = 1;
            _remainingTimeNextRefresh = DateTime.Now;

            _menu = new OfflineBrowserMenu();
            Children.Add(_menu);
            AddProgressBar();

            BackgroundColor = Colors.BackgroundColor();

            // No status bar strip is created on UWP, so the field stays null there, which is why
            // layout calls it with ?. .
            if (Device.RuntimePlatform != Device.UWP)
            {
                _statusBarBackground = new NoRoundFrame { BackgroundColor = Colors.Black };
                Children.Add(_statusBarBackground);
            }

            // This must come after AddProgressBar, because the setter touches every progress
            // control.
            ProgressBarsVisible = true;
        }

        protected override bool IsDrawable => false;

        private bool ProgressBarsVisible
        {
            get => _progressBarsVisible;

            // All seven progress controls are shown or hidden together. OnGoodLayout also checks
            // this flag to decide whether to park them off-screen and give the viewer the space.
            set
            {
                _progressBarsVisible = value;
                _progressPercentLabel.IsVisible = value;
                _loadingDataLabel.IsVisible = value;
                _progress.IsVisible = value;
                _timeDescriptionLabel.IsVisible = value;
                _remainingLabel.IsVisible = value;
                _sizeLabel.IsVisible = value;
                _sizeDescriptionLabel.IsVisible = value;
            }
        }

        private void AddProgressBar()
        {
            _loadingDataLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = "UpdatePage_LoadingData".Localize()
            };
            Children.Add(_loadingDataLabel);

            _sizeDescriptionLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = "UpdatePage_Size".Localize(),
            };
            Children.Add(_sizeDescriptionLabel);

            _sizeLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = "",
            };
            Children.Add(_sizeLabel);

            _timeDescriptionLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = "UpdatePage_RemainingTime".Localize()
            };
            Children.Add(_timeDescriptionLabel);

            _remainingLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = "",
            };
            Children.Add(_remainingLabel);

            _progressPercentLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = ""
            };
            Children.Add(_progressPercentLabel);

            _progress = new ConnectProgressBar { HorizontalMargin = false };
            Children.Add(_progress);
            _progress.IsActive = true;
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // The vertical centering below subtracts from height, so an unbounded size is
            // rejected.
            if (double.IsPositiveInfinity(width) || double.IsPositiveInfinity(height))
            {
                throw new Exception("width or height is infinity");
            }
            _statusBarBackground?.Layout(new Rectangle(0, 0, width, AppConstants.MainWindowFrameTopPadding));

            var y = 0d;
            // On iOS the menu starts below the status bar strip.
            if (Device.RuntimePlatform == Device.iOS)
            {
                y += AppConstants.MainWindowFrameTopPadding;
            }

            // The menu is measured with unbounded height, so it takes whatever height it needs at
            // the full width.
            var menuSize = _menu.GoodMeasure(width, double.PositiveInfinity, MeasureConstraint.Width);

            _menu.Layout(GetBounds(0, y, menuSize.Width, menuSize.Height));
            y += menuSize.Height;

            var progressHeight = AppConstants.StandardSpace * 2;

            if (ProgressBarsVisible)
            {
                // Detailed progress info
                double textOffX, textWidthWidth;
                // Compact screens use the full width minus two margins on each side. Other screens
                // cap the column at 42 standard spaces and center it. For example, with
                // StandardSpace 8, ContentMargin 16 and width 800, the column is min(336, 768) =
                // 336 wide and textOffX is 232.
                if (AppConstants.IsCompact)
                {
                    textOffX = AppConstants.ContentMargin * 2;
                    textWidthWidth = width - (textOffX * 2);
                }
                else
                {
                    textWidthWidth = Math.Min(AppConstants.StandardSpace * 42, width - (AppConstants.ContentMargin * 2));
                    textOffX = (width - textWidthWidth) / 2;
                }

                var loadingSize = _loadingDataLabel.MeasureText(textWidthWidth, double.PositiveInfinity);
                var sizeLabelSize = _sizeLabel.MeasureText(textWidthWidth, double.PositiveInfinity);
                var sizeDescriptionSize = _sizeDescriptionLabel.MeasureText(textWidthWidth, double.PositiveInfinity);
                var timeDescriptionSize = _timeDescriptionLabel.MeasureText(textWidthWidth, double.PositiveInfinity);
                var percentSize = _progressPercentLabel.MeasureText(textWidthWidth, double.PositiveInfinity);
                var remainingSize = _remainingLabel.MeasureText(textWidthWidth, double.PositiveInfinity);

                var spaceBetweenTimeAndSize = AppConstants.StandardSpace;
                // Each row is counted once, because the percent, size and remaining labels share
                // rows with the loading, size-description and time-description labels.
                var progressTotalHeight = loadingSize.Height +
                                          sizeDescriptionSize.Height +
                                          timeDescriptionSize.Height +
                                          progressHeight;

                // The panel is centered in the full height, ignoring the menu, and rounded to a
                // whole unit.
                var progressY = Math.Round((height - progressTotalHeight) / 2);

                _loadingDataLabel.Layout(GetBounds(textOffX, progressY, loadingSize.Width, loadingSize.Height));
                // The percentage appears only for a known, still active download. For example, a
                // Progress of 0.457 shows 45%, because the cast truncates.
                if (!_progress.IsUnknown && _progress.IsActive)
                {
                    _progressPercentLabel.Text = $"{(int)(_progress.Progress * 100)}%";
                    if (AppConstants.IsRightToLeft)
                    {
                        // new Rectangle to avoid truncation from MakeDirt, the standard place for percentLabel is right aligned,
                        // but when truncation happen the rigth alignment return the wrong position
                        _progressPercentLabel.Layout(new Rectangle(textOffX, progressY, percentSize.Width + 50, percentSize.Height));
                    }
                    else
                    {
                        // The left edge is placed so the measured text ends at the column's right
                        // edge. The bounds extend 50 units beyond that.
                        _progressPercentLabel.Layout(GetBounds(textOffX + textWidthWidth - percentSize.Width, progressY, percentSize.Width + 50, percentSize.Height));
                    }
                    MakeDirty();
                }
                else
                {
                    // The label is parked in a 1x1 rectangle just off the top-left corner, which
                    // hides it while it stays in Children.
                    _progressPercentLabel.Layout(GetBounds(-1, -1, 1, 1));
                }

                // Advance by the taller of the two labels that share this row.
                progressY += Math.Max(loadingSize.Height, percentSize.Height);

                _progress.Layout(new Rectangle(textOffX, progressY, textWidthWidth, progressHeight));

                progressY += progressHeight + spaceBetweenTimeAndSize;

                // Download size
                _sizeDescriptionLabel.Layout(GetBounds(textOffX, progressY, sizeDescriptionSize.Width, sizeDescriptionSize.Height));
                _sizeLabel.Layout(GetBounds(textOffX + textWidthWidth - sizeLabelSize.Width, progressY, sizeLabelSize.Width, sizeLabelSize.Height));
                // This advance uses the heights just applied by Layout rather than the measured
                // sizes.
                progressY += Math.Max(_sizeDescriptionLabel.Height, _sizeLabel.Height);

                // Remaining time
                _timeDescriptionLabel.Layout(GetBounds(textOffX, progressY, timeDescriptionSize.Width, timeDescriptionSize.Height));
                _remainingLabel.Layout(GetBounds(textOffX + textWidthWidth - remainingSize.Width, progressY, remainingSize.Width, remainingSize.Height));
            }
            else
            {
                // Hide progress bar in normal mode
                _progressPercentLabel.Layout(GetBounds(-1, -1, 1, 1));
                _loadingDataLabel.Layout(GetBounds(-1, -1, 1, 1));
                _progress.Layout(GetBounds(-1, -1, 1, 1));
                _timeDescriptionLabel.Layout(GetBounds(-1, -1, 1, 1));
                _remainingLabel.Layout(GetBounds(-1, -1, 1, 1));
                _sizeLabel.Layout(GetBounds(-1, -1, 1, 1));
                _sizeDescriptionLabel.Layout(GetBounds(-1, -1, 1, 1));

                // The viewer is laid out only in this branch, where it gets everything below the
                // menu. While the panel is visible, the viewer is not repositioned.
                _mediaViewer?.Layout(GetBounds(0, y, width, height - y));
            }

            // The control always claims the full size it was given.
            return new Size(width, height);
        }

        protected override void OnBindingContextChanged()
        {
            // Any other kind of context is ignored, and no events are subscribed.
            if (!(BindingContext is MediaViewModel context))
            {
                return;
            }

            // The bar stays indeterminate until the first progress report arrives.
            _progress.IsUnknown = true;
            _progress.IsActive = true;

            _menu.BindingContext = context;
            _menu.CloseCommand = context.CloseCommand;
            context.DocumentSourceChanged += OnDocumentSourceChanged;
            context.DocumentDownloadProgressChanged += Context_DocumentDownloadProgressChanged;
            context.Closing += ContextOnClosing;
            context.TitleChanged += OnTitleChanged;
        }

        private void ContextOnClosing(object sender, EventArgs eventArgs)
        {
            _progress?.CancelAnimation();
        }

        private void Context_DocumentDownloadProgressChanged(object sender, EventArgs e)
        {
            if (!(BindingContext is MediaViewModel context))
            {
                return;
            }

            // For example, a Progress of 0 makes the bar unknown and active, 0.5 makes it known
            // and active, and 1 or more makes it inactive.
            _progress.IsActive = context.DownloadInformation.Progress < 1;
            _progress.IsUnknown = Math.Abs(context.DownloadInformation.Progress) < 0.000001;

            var newProgress = context.DownloadInformation.Progress;
            // Progress is clamped to 0..1 for display, so 1.3 becomes 1 and -0.2 becomes 0. The
            // raw value still decides IsActive and IsUnknown above.
            if (newProgress > 1)
            {
                newProgress = 1;
            }
            else if (newProgress < 0)
            {
                newProgress = 0;
            }

            _progress.Progress = newProgress;

            _sizeLabel.Text = SizeUtils.ConvertSize(context.DownloadInformation.TotalSizeInBytes);

            // The remaining time refreshes at most once per interval. The first refresh only
            // clears the text and records the start time. Later refreshes change the text only
            // when bytes have arrived and progress is strictly between 1% and 98%; otherwise the
            // previous text stays.
            if (DateTime.Now > _remainingTimeNextRefresh)
            {
                if (!_downloadStartTime.HasValue)
                {
                    _remainingLabel.Text = "";
                    _downloadStartTime = DateTime.Now;
                }
                else if (context.DownloadInformation.BytesDownloaded > 0
                         && _progress.Progress > 0.01 && _progress.Progress < 0.98)
                {
                    // "g" is the culture-sensitive short TimeSpan format, for example 0:01:05.
                    _remainingLabel.Text = context.DownloadInformation.TimeRemaining.ToString("g");
                }
                _remainingTimeNextRefresh = DateTime.Now.AddSeconds(_remainingTimeRefreshIntervalInSeconds);
            }

            MakeDirty();
            // Layout runs again so the percentage and labels are placed for their new text.
            ForceLayout();
        }

        private void OnDocumentSourceChanged(object sender, EventArgs e)
        {
            if (BindingContext is MediaViewModel context)
            {
                // Once the source is ready the panel is hidden, so layout hands its space to the
                // viewer created next.
                _progress.IsUnknown = false;
                ProgressBarsVisible = false;

                InitBrowser(context);
                MakeDirty();
                ForceLayout();
            }
        }

        private void OnTitleChanged(object sender, EventArgs e)
        {
            if (BindingContext is MediaViewModel context)
            {
                _menu.Title = context.Title;
            }
        }

        private void InitBrowser(MediaViewModel context)
        {
            // Without DocumentMedia no viewer is created. Since the panel is already hidden, the
            // area below the menu stays empty.
            if (!context.DocumentMedia.HasValue)
            {
                return;
            }

            var platform = Device.RuntimePlatform;
            // The factory receives the view model and the platform name, and returns the browser
            // whose ContentViewer is shown.
            var factory = new BrowserFactory(context, platform);

            _menu.SelectButtons(context.MenuActions);
            _menu.BindingContext = BindingContext;

            var browser = factory.CreateBrowser();
            _mediaViewer = browser.ContentViewer;

            if (platform == Device.iOS)
            {
                if (_mediaViewer is WebView webView)
                {
                    _webViewController = webView;
                    // Navigated re-reads CanGoBack. Navigating shows a back arrow only once an
                    // earlier page has opened, then sets the flag.
                    _webViewController.Navigated += (sender, args) => SetBrowserNavigationButtons();
                    _webViewController.Navigating += (sender, args) =>
                    {
                        SetBrowserNavigationButtons(_secondPageOpen);
                        _secondPageOpen = true;
                    };
                    // On iOS the menu's close button steps back through the WebView history while
                    // it can, and only then runs the view model's CloseCommand.
                    _menu.CloseCommand = new DelegateCommand(() =>
                    {
                        if (_webViewController != null && _webViewController.CanGoBack)
                        {
                            _webViewController.GoBack();
                        }
                        else
                        {
                            context.CloseCommand?.Execute(null);
                        }
                    });
                }
            }

            Children.Add(_mediaViewer);
        }

        private void SetBrowserNavigationButtons(bool? canGoBack = null)
        {
            if (_webViewController != null)
            {
                // An explicit canGoBack argument overrides the WebView's own value. The forward
                // command can execute only while the WebView can go forward.
                _menu.SetBackArrowIcon(canGoBack ?? _webViewController.CanGoBack);
                _menu.SetForwardArrowButton(_webViewController.CanGoForward, new DelegateCommand(() =>
                {
                    _webViewController?.GoForward();
                }, () => _webViewController != null && _webViewController.CanGoForward));
            }
        }

    }
}
