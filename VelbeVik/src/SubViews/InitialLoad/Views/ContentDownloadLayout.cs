/*
 * Builds a canvas-drawn panel that stacks a download section (caption, percentage and bar), an
 * update-job section (status text, percentage and bar), size and remaining-time rows, then either
 * a cancel button or a retry/close pair, a failure message and a divider line. OnGoodLayout places
 * the children top to bottom with a running y. Children that are not wanted are laid out at
 * (-1,-1) with zero or one-unit size. It stores where the divider goes and returns the total
 * height, and Draw paints the divider at that stored position. The owning view sets the bar
 * states, feeds byte counts to DownloadProgressChanged, and switches between ShowRetryButtons and
 * HideRetryButtons, which flip the flag that layout reads and mark the control dirty.
 */
using System;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using DRAVEVIO.DRASALIN.Common.Helper;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.InitialLoad.ViewModels;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Device = Xamarin.Forms.Device;
namespace VelbeVik.SubViews.InitialLoad.Views
{
    /// <inheritdoc />
    /// <summary>
    /// ContentDownload ThemedLayout.
    /// </summary>
    /// <seealso cref="T:VelbeVik.Controls.ControlsBase.TileButtonBase2" />
    public class ContentDownloadLayout : TileButtonBase2
    {
        /// <summary>
        /// Shown only while the retry/close pair is off; HideRetryButtons and ShowRetryButtons
        /// toggle its visibility opposite to that pair.
        /// </summary>
        private readonly TileButton2 _cancelButton;
        private readonly TileButton2 _errorCloseButton;
        private readonly TileButton2 _errorRetryButton;
        private readonly TileButton2 _exceptionTryCloseText;
        private readonly ExtendedLabel _loadingDataLabel;
        private readonly ExtendedLabel _progressPercentLabel;
        private readonly ExtendedLabel _remainingDescriptionLabel;
        private readonly ExtendedLabel _remainingLabel;
        private readonly ExtendedLabel _sizeDescriptionLabel;
        private readonly ExtendedLabel _sizeLabel;
        private readonly ExtendedLabel _updateJobLabel;
        private readonly ExtendedLabel _updateJobProgressPercentLabel;
        /// <summary>
        /// Used only to tell whether DownloadProgressChanged has run before; the stored time is not
        /// read anywhere else.
        /// </summary>
        private DateTime? _downloadStartTime;
        /// <summary>
        /// Set by ShowRetryButtons and cleared by HideRetryButtons. In layout it chooses the
        /// retry/close pair over the cancel button, and it also forces both percentage labels to
        /// show even when their bars are inactive.
        /// </summary>
        private bool _errorRetryUpdateButtonsVisible;
        /// <summary>
        /// Vertical position of the divider in layout units. OnGoodLayout writes it and Draw reads
        /// it, so before the first layout the line sits at 0.
        /// </summary>
        private int _horizontalLinePosition;
        private readonly bool _progressBarsVisible; // Always true

        public ContentDownloadLayout()
        {
            _progressBarsVisible = true;
            BackgroundColor = Colors.BackgroundColor();

            // loading label
            _loadingDataLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = "UpdatePage_LoadingData".Localize()
            };
            Children.Add(_loadingDataLabel);
            _progressPercentLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = ""
            };
            Children.Add(_progressPercentLabel);

            //progress bar
            Progress = new ConnectProgressBar
            {
                HorizontalMargin = false
            };
            Children.Add(Progress);
            _updateJobLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = "Update_Status_Starting".Localize(),
                TextColor = Colors.BaseTextColor()
            };
            Children.Add(_updateJobLabel);
            _updateJobProgressPercentLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = ""
            };
            Children.Add(_updateJobProgressPercentLabel);
            UpdateJobProgress = new ConnectProgressBar
            {
                HorizontalMargin = false
            };
            Children.Add(UpdateJobProgress);

            // size
            _sizeDescriptionLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = "UpdatePage_Size".Localize()
            };
            Children.Add(_sizeDescriptionLabel);
            _sizeLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = ""
            };
            Children.Add(_sizeLabel);

            // remaining time
            _remainingDescriptionLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = "UpdatePage_RemainingTime".Localize()
            };
            Children.Add(_remainingDescriptionLabel);
            _remainingLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = ""
            };
            Children.Add(_remainingLabel);

            // try again
            _cancelButton = new TileButton2
            {
                FontStyle = FontStyleProvider.FSMenuItem,
                Text = "Alert_UpdateProcess_Vpn_Cancel".Localize(),
                AutomationId = "WelcomePage2_cancelButton",
                Kind = TileButton2.TileButtonStyle.WireFrame,
                VerticalTextAlignment = TextAlignment.Center
            };
            Children.Add(_cancelButton);
            _errorRetryButton = new TileButton2
            {
                FontStyle = FontStyleProvider.FSMenuItem,
                Text = "UpdateProcess_Retry_Title".Localize(),
                AutomationId = "WelcomePage2_retryButton",
                Kind = TileButton2.TileButtonStyle.WireFrame
            };
            _errorCloseButton = new TileButton2
            {
                FontStyle = FontStyleProvider.FSMenuItem,
                Text = "UpdateProcess_Close_Title".Localize(),
                AutomationId = "WelcomePage2_closeButton",
                Kind = TileButton2.TileButtonStyle.WireFrame
            };
            // Retry and close are added without being hidden. OnGoodLayout keeps them at the
            // off-screen bounds until the retry flag is set.
            Children.Add(_errorRetryButton);
            Children.Add(_errorCloseButton);
            // A TileButton2 used as the failure message, starting hidden. The owning view turns it
            // on through ExceptionTryCloseTextVisible.
            _exceptionTryCloseText = new TileButton2
            {
                FontStyle = FontStyleProvider.FSMenuItem,
                Text = "Update_Failed_RetryClose_Text".Localize(),
                AutomationId = "WelcomePage2_Update_Failed_RetryClose_Text",
                IsVisible = false
            };
            Children.Add(_exceptionTryCloseText);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is drawable.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is drawable; otherwise, <c>false</c>.
        /// </value>
        protected override bool IsDrawable => true;

        /// <summary>
        /// Gets or sets the cancel button text.
        /// </summary>
        /// <value>
        /// The cancel button text.
        /// </value>
        public string CancelButtonText
        {
            get => _cancelButton.Text;
            set
            {
                _cancelButton.Text = value;
                // New text can change the measured button width, so the control is marked dirty to
                // be measured and drawn again.
                MakeDirty();
            }
        }

        public string UpdateJobLabelText
        {
            get => _updateJobLabel.Text;
            set
            {
                // The status text sets the job label's measured height, which moves every row
                // below it, hence the dirty mark.
                _updateJobLabel.Text = value;
                MakeDirty();
            }
        }

        /// <summary>
        /// Gets the progress.
        /// </summary>
        /// <value>
        /// The progress.
        /// </value>
        public ConnectProgressBar Progress { get; }

        public ConnectProgressBar UpdateJobProgress { get; }

        /// <summary>
        /// Gets or sets the cancel command.
        /// </summary>
        /// <value>
        /// The cancel command.
        /// </value>
        public VelbeVik.Services.Utilities.DelegateCommand CancelCommand
        {
            // The view assigns the view model's command here; the button invokes whatever command
            // is stored.
            get => _cancelButton.Command;
            set => _cancelButton.Command = value;
        }

        /// <summary>
        /// Gets or sets the retry command.
        /// </summary>
        /// <value>
        /// The retry command.
        /// </value>
        public VelbeVik.Services.Utilities.DelegateCommand RetryCommand
        {
            get => _errorRetryButton.Command;
            set => _errorRetryButton.Command = value;
        }

        /// <summary>
        /// Gets or sets the close command.
        /// </summary>
        /// <value>
        /// The close command.
        /// </value>
        public VelbeVik.Services.Utilities.DelegateCommand CloseCommand
        {
            get => _errorCloseButton.Command;
            set => _errorCloseButton.Command = value;
        }

        /// <summary>
        /// TryAgainText visibility has to be toggled by ContentDownloadVew 
        /// </summary>
        public bool ExceptionTryCloseTextVisible
        {
            get => _exceptionTryCloseText.IsVisible;
            set
            {
                // Visibility decides in OnGoodLayout whether the message takes vertical space, so
                // the control is marked dirty.
                _exceptionTryCloseText.IsVisible = value;
                MakeDirty();
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Makes the visual appearance of the element.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">The eventhandler.</param>
        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            if (!_progressBarsVisible)
            {
                return;
            }
            // The stored layout position is converted to canvas pixels with ScaleDimension, plus a
            // half-unit offset.
            var yPosition = EmptyTileButton.ScaleDimension(_horizontalLinePosition) + 0.5f;
            // Integer division on the pixel width insets the line by an eighth on each side: a
            // width of 801 gives a gap of 100, so the line runs from 100 to 701.
            var gap = e.Info.Width / 8;
            e.Surface.Canvas.DrawLine(gap, yPosition, e.Info.Width - gap,
                yPosition,
                Colors.BorderColor().ToSKColor().ToPaint());
        }

        /// <inheritdoc />
        /// <summary>
        /// Called when [good layout].
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="shouldLayout">if set to <c>true</c> [should layout].</param>
        /// <param name="measureConstraint">The measure constraint.</param>
        /// <returns></returns>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            // Bounds used to park unused children off-screen at (-1,-1). On UWP they get a 1x1
            // size; on other platforms the size is 0x0.
            var hiddenLayout =
                Device.RuntimePlatform == "UWP" ? GetBounds(-1, -1, 1, 1) : GetBounds(-1, -1, 0, 0);
            var y = AppConstants.ContentMargin;
            Size goodSize;
            // Outside compact mode the side margin is a sixth of the width rounded down to a
            // multiple of 4. For width 1000: 1000/6 = 166.67, and 166.67 % 4 = 2.67, so x = 164.
            var x = AppConstants.IsCompact
                ? AppConstants.ContentMargin
                : Math.Round(width / 6 - (width / 6 % 4));
            // Width between those margins: 1000 - 2*164 = 672. Only the failure message uses it;
            // the rest use actualWidth.
            var accessibleWidth = (int)width - (x * 2);
            double actualWidth, startX;
            if (AppConstants.IsCompact)
            {
                startX = AppConstants.ContentMargin * 2;
                actualWidth = width - (startX * 2);
            }
            else
            {
                // Outside compact mode the content column is capped at 42 standard spaces, is
                // never wider than the width minus both content margins, and is centred by startX.
                actualWidth = Math.Min(AppConstants.StandardSpace * 42,
                    (int)width - (AppConstants.ContentMargin * 2));
                startX = Math.Round((width - actualWidth) / 2);
            }

            var progressHeight = AppConstants.StandardSpace * 2;

            if (_progressBarsVisible)
            {
                Size percentSize = Size.Zero;
                // Parsed as (!IsUnknown && IsActive) || retry flag. The percentage shows when the
                // bar is determinate and active, or whenever the retry buttons are up.
                if (!Progress.IsUnknown && Progress.IsActive || _errorRetryUpdateButtonsVisible)
                {
                    // The cast truncates rather than rounds: a progress of 0.456 shows "45%" and
                    // 0.999 shows "99%".
                    _progressPercentLabel.Text = $"{(int)(Progress.Progress * 100)}%";
                    percentSize = _progressPercentLabel.MeasureText(actualWidth, double.PositiveInfinity);
                    // The percentage is right-aligned to the content column's right edge, on the
                    // same row as the caption.
                    _progressPercentLabel.Layout(GetBounds(startX + actualWidth - percentSize.Width, y, percentSize.Width,
                        percentSize.Height));
                }
                else
                {
                    _progressPercentLabel.Layout(hiddenLayout);
                }

                // The caption gets only the width the percentage leaves, so the two never overlap.
                // When the percentage is hidden, percentSize stays zero and the caption may use
                // the full column.
                goodSize = _loadingDataLabel.MeasureText(actualWidth - percentSize.Width, double.PositiveInfinity);
                _loadingDataLabel.Layout(GetBounds(startX, y, goodSize.Width, goodSize.Height));

                // The row is as tall as its taller label, rounded to a whole unit, before the bar
                // is placed under it.
                y += Math.Round(Math.Max(goodSize.Height, percentSize.Height));
                Progress.Layout(GetBounds(startX, y, actualWidth, progressHeight));
                y += progressHeight;
                y += AppConstants.StandardSpace;

                // Update Job Progress Bar
                percentSize = Size.Zero;
                // Same rule and precedence as the download bar, applied to the update-job bar.
                if (!UpdateJobProgress.IsUnknown && UpdateJobProgress.IsActive || _errorRetryUpdateButtonsVisible)
                {
                    _updateJobProgressPercentLabel.Text = $"{(int)(UpdateJobProgress.Progress * 100)}%";
                    percentSize = _updateJobProgressPercentLabel.MeasureText(actualWidth, double.PositiveInfinity);
                    _updateJobProgressPercentLabel.Layout(GetBounds(startX + actualWidth - percentSize.Width, y,
                        percentSize.Width,
                        percentSize.Height));
                }
                else
                {
                    _updateJobProgressPercentLabel.Layout(hiddenLayout);
                }

                // Job status text is measured against the width left by its percentage, like the
                // download caption above.
                goodSize = _updateJobLabel.MeasureText(actualWidth - percentSize.Width, double.PositiveInfinity);
                _updateJobLabel.Layout(GetBounds(startX, y, goodSize.Width, goodSize.Height));

                y += Math.Round(Math.Max(goodSize.Height, percentSize.Height));
                UpdateJobProgress.Layout(GetBounds(startX, y, actualWidth, progressHeight));
                y += progressHeight;
                y += AppConstants.ContentMargin;
                
                // size
                var measureText = _sizeLabel.MeasureText(actualWidth, double.PositiveInfinity);
                // The value is measured first and right-aligned, so the description on the left is
                // measured only against the leftover width.
                _sizeLabel.Layout(GetBounds(startX + actualWidth - measureText.Width, y,
                    measureText.Width,
                    measureText.Height));
                goodSize = _sizeDescriptionLabel.MeasureText(actualWidth - measureText.Width,
                    double.PositiveInfinity);
                _sizeDescriptionLabel.Layout(GetBounds(startX, y, goodSize.Width, goodSize.Height));

                // Unlike the label rows above, this advance is not rounded. y can carry fractions
                // until the final truncation.
                y += Math.Max(goodSize.Height, measureText.Height);

                // remaining time
                measureText = _remainingLabel.MeasureText(actualWidth, double.PositiveInfinity);
                _remainingLabel.Layout(GetBounds(startX + actualWidth - measureText.Width, y,
                    measureText.Width,
                    measureText.Height));
                goodSize = _remainingDescriptionLabel.MeasureText(actualWidth - measureText.Width,
                    double.PositiveInfinity);
                _remainingDescriptionLabel.Layout(GetBounds(startX, y, goodSize.Width, goodSize.Height));

                y += Math.Max(goodSize.Height, measureText.Height);
            }
            else
            {
                _progressPercentLabel.Layout(GetBounds(-1, -1, 1, 1));
                _loadingDataLabel.Layout(hiddenLayout);
                Progress.Layout(hiddenLayout);
                _updateJobProgressPercentLabel.Layout(hiddenLayout);
                UpdateJobProgress.Layout(hiddenLayout);
                _sizeLabel.Layout(hiddenLayout);
                _sizeDescriptionLabel.Layout(hiddenLayout);
                _remainingLabel.Layout(hiddenLayout);
                _remainingDescriptionLabel.Layout(hiddenLayout);
                goodSize = _updateJobLabel.MeasureText(accessibleWidth, double.PositiveInfinity);
                _updateJobLabel.Layout(GetBounds(x, y, goodSize.Width, goodSize.Height));
                y += goodSize.Height;
                y += AppConstants.ContentMargin;
            }

            // In the error state the retry/close pair replaces the cancel button. Both are
            // measured with WidthAndHeightUpTo so they can be narrower than the width offered.
            if (_errorRetryUpdateButtonsVisible)
            {
                y += AppConstants.ContentMargin / 2;
                var columnsSpace = AppConstants.StandardSpace * 3f;
                // Below 400 units of column width, or in compact mode, the two buttons are stacked
                // vertically instead of side by side.
                if (actualWidth < 400 || AppConstants.IsCompact)
                {
                    var buttonWidth = actualWidth;
                    var currentButtonSize = _errorRetryButton.GoodMeasure(buttonWidth, double.PositiveInfinity,
                        MeasureConstraint.WidthAndHeightUpTo);
                    var closeButtonSize = _errorCloseButton.GoodMeasure(buttonWidth, double.PositiveInfinity,
                        MeasureConstraint.WidthAndHeightUpTo);
                    // Both buttons take the wider of the two measured widths so the stacked pair
                    // lines up.
                    currentButtonSize.Width = closeButtonSize.Width = Math.Max(currentButtonSize.Width,
                        closeButtonSize.Width);
                    // The stacked buttons are centred on the full control width rather than within
                    // the content column from startX.
                    var buttonLeft = (width - currentButtonSize.Width) / 2;
                    _errorRetryButton.Layout(GetBounds(buttonLeft, y, currentButtonSize.Width, currentButtonSize.Height));
                    y += currentButtonSize.Height;
                    y += columnsSpace;
                    _errorCloseButton.Layout(GetBounds(buttonLeft, y, closeButtonSize.Width, closeButtonSize.Height));
                    y += closeButtonSize.Height;
                    y += AppConstants.ContentMargin;
                }
                else
                {
                    const double columns = 2;
                    // In two columns each button may use half the column minus one gap. With a
                    // column of 600 and a gap of 30, each is measured against 270.
                    var buttonWidth = actualWidth / 2 - columnsSpace;
                    var currentButtonSize = _errorRetryButton.GoodMeasure(buttonWidth, double.PositiveInfinity,
                        MeasureConstraint.WidthAndHeightUpTo);
                    var closeButtonSize = _errorCloseButton.GoodMeasure(buttonWidth, double.PositiveInfinity,
                    MeasureConstraint.WidthAndHeightUpTo);
                    currentButtonSize.Width = closeButtonSize.Width = Math.Max(currentButtonSize.Width,
                        closeButtonSize.Width);
                    // Heights are also equalised, since the buttons share one row and y advances
                    // by a single height.
                    currentButtonSize.Height = closeButtonSize.Height = Math.Max(currentButtonSize.Height,
                        closeButtonSize.Height);
                    // The left edge is chosen so the pair, with one column gap between, is centred
                    // in the content column that starts at startX.
                    var buttonLeft = startX + (actualWidth - ((columns * currentButtonSize.Width) + columnsSpace)) / 2;
                    _errorRetryButton.Layout(GetBounds(buttonLeft, y, currentButtonSize.Width, currentButtonSize.Height));
                    _errorCloseButton.Layout(GetBounds(buttonLeft + currentButtonSize.Width + columnsSpace, y,
                        closeButtonSize.Width,
                        closeButtonSize.Height));
                    y += currentButtonSize.Height;
                    y += AppConstants.ContentMargin;
                }
            }
            else
            {
                // Retry/close are parked off-screen whenever the error state is off, whatever
                // their IsVisible value.
                _errorRetryButton.Layout(hiddenLayout);
                _errorCloseButton.Layout(hiddenLayout);

                if (_cancelButton.IsVisible)
                {
                    y += AppConstants.ContentMargin / 2;
                    goodSize = _cancelButton.GoodMeasure(actualWidth, double.PositiveInfinity,
                        MeasureConstraint.WidthAndHeightUpTo);
                    // The cancel button is never narrower than MinimumButtonWidth, and it is
                    // centred within the content column.
                    goodSize.Width = Math.Max(goodSize.Width, AppConstants.MinimumButtonWidth);
                    _cancelButton.Layout(
                        GetBounds(startX + ((actualWidth - goodSize.Width) / 2), y, goodSize.Width, goodSize.Height));
                    y += _cancelButton.Height;
                }
                else
                {
                    _cancelButton.Layout(hiddenLayout);
                }
            }
            if (_exceptionTryCloseText.IsVisible)
            {
                // The message uses the page margin x and accessibleWidth rather than startX and
                // actualWidth. Its width is at least accessibleWidth even when the text measures
                // narrower.
                var measure = _exceptionTryCloseText.Measure(accessibleWidth, double.PositiveInfinity).Request;
                _exceptionTryCloseText.Layout(GetBounds(x, y, Math.Max(measure.Width, accessibleWidth), measure.Height));
                y += measure.Height;
            }
            else
            {
                // Parks the hidden message as a 1x1 rectangle at (-1,-1) on every platform, unlike
                // hiddenLayout.
                _exceptionTryCloseText.Layout(new Rectangle(-1, -1, 1, 1));
            }
            if (_progressBarsVisible)
            {
                // Small screens get only half the content margin above the divider.
                y += AppConstants.IsSmallScreen ? AppConstants.ContentMargin / 2 : AppConstants.ContentMargin;
                // Stored as an int, and read later by Draw to place the divider. A y of 412.7 puts
                // the line at 412.
                _horizontalLinePosition = (int)y;
                y += AppConstants.StandardSpace;
            }

            // Width is passed through unchanged. The height is the final y with its fraction
            // dropped, so it includes one standard space below the divider.
            return new Size(width, Math.Truncate(y));
        }

        public void DownloadProgressChanged(long downloadedBytes, long totalDownloadSizeInBytes)
        {
            // Does nothing unless the binding context is a ContentDownloadPageViewModel, because
            // the remaining time is read from it.
            if (!(BindingContext is ContentDownloadPageViewModel context)) return;
            // The total size is written on every call; the 100% branch below clears it again in
            // the same call.
            _sizeLabel.Text = SizeUtils.ConvertSize(totalDownloadSizeInBytes);
            // Calculate remaining time , after 98% progress calculated time is not acurrate
            var varinacePercentage = 0.98;

            // The first call only records the start and blanks the remaining time, since no
            // estimate is shown yet.
            if (!_downloadStartTime.HasValue)
            {
                _remainingLabel.Text = "";
                _downloadStartTime = DateTime.Now;
            }
            else if (Progress.Progress == 1)
            {
                // At exactly full progress, both the size and remaining rows, descriptions
                // included, are blanked. Nothing here restores the description texts afterwards.
                _remainingLabel.Text = string.Empty;
                _remainingDescriptionLabel.Text = string.Empty;
                _sizeDescriptionLabel.Text = string.Empty;
                _sizeLabel.Text = string.Empty;
            }
            else
            {
                // Progress.Progress is the bar value the caller set just before this call. The
                // estimate is refreshed only between 1% and 98%, so past 98% the label keeps its
                // last value.
                if (downloadedBytes > 0 && Progress.Progress > 0.01 && Progress.Progress <= varinacePercentage)
                {
                    _remainingLabel.Text = context.DownloadInformation.TimeRemaining.SafeToString("g");
                }
            }
        }

        public void HideRetryButtons()
        {
            // Layout, not IsVisible, places retry/close, so the flag has to change together with
            // the visibility settings.
            _errorRetryUpdateButtonsVisible = false;
            _errorRetryButton.IsVisible = false;
            _errorCloseButton.IsVisible = false;
            _cancelButton.IsVisible = true;
            MakeDirty();
        }

        public void ShowRetryButtons()
        {
            _errorRetryUpdateButtonsVisible = true;
            _errorRetryButton.IsVisible = true;
            _errorCloseButton.IsVisible = true;
            _cancelButton.IsVisible = false;
            MakeDirty();
            // Besides the dirty mark, layout is invalidated because swapping the single cancel
            // button for two buttons can change the panel's height.
            this.InvalidateLayout();
        }

        public void DisableCancelButton()
        {
            // Disabling stops the cancel command from being invoked. The text swap below only
            // happens when the lookup returns something other than the key itself.
            _cancelButton.IsEnabled = false;

            if (!"Alert_UpdateProcess_Finishing".Localize().Equals("Alert_UpdateProcess_Finishing"))
            {
                CancelButtonText = "Alert_UpdateProcess_Finishing".Localize();
            }
        }
    }
}
