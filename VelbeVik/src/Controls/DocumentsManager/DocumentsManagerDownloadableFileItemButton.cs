/*
 * Shows one file download as a list row, with a cancel icon, a pause/resume icon, a status label
 * and a progress bar painted along the bottom. When its binding context becomes a downloadable
 * file item, it copies that item's status and percent. It then subscribes to the item's progress
 * and unsubscribe events, after first detaching from any item it was following, so only one model
 * feeds the row. Progress events are posted to the main thread, where they update the stored
 * percent, the icon and the label, then trigger a repaint. The actual cancel and resume work is
 * done by commands assigned from outside. Both buttons become disabled once the percent comes
 * within 2 of 100.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Download.AsyncManager;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.DocumentsManager;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.Controls.DocumentsManager
{
    public class DocumentsManagerDownloadableFileItemButton : ContextMenuCellButton
    {
        private readonly IconButton _cancelDownloadButton;
        private readonly ExtendedLabel _progressDownloadLabel;
        private readonly IconButton _resumeDownloadButton;

        /// <summary>
        /// Chooses which icon the resume button shows. A click toggles it locally, but each rebind
        /// and each progress event resets it from the model's Status, so the next event can
        /// overwrite a toggle.
        /// </summary>
        private bool _isDownloadingPaused;
        /// <summary>
        /// Progress on a 0–100 scale. It sets the width of the red bar in Draw and decides whether
        /// the two commands can execute.
        /// </summary>
        private double _percentDownload;
        /// <summary>
        /// The item whose events this row currently handles. It is kept so that a rebind can detach
        /// exactly those handlers.
        /// </summary>
        private DocumentsManagerDownloadableFileItem _subscribedModel;

        public DocumentsManagerDownloadableFileItemButton()
        {
            _cancelDownloadButton = new IconButton
            {
                Icon = SvgImageProvider.DocumentsManagerCancel,
                Command = new DelegateCommand(CancelDownloadAction, CanExecuteCancelDownloadAction)
            };
            Children.Add(_cancelDownloadButton);

            _isDownloadingPaused = false;

            // The command reads ResumeDownloadCommand when it runs, so a command assigned after
            // construction is still used. It uses the same within-2-of-100 rule as cancel. The
            // icon swap is done separately in the Clicked handler.
            _resumeDownloadButton = new IconButton
            {
                Icon = SvgImageProvider.DocumentsManagerPause,
                Command = new DelegateCommand(() => ResumeDownloadCommand?.Execute(null),  () => Math.Abs(_percentDownload - 100) > 2)
            };
            _resumeDownloadButton.Clicked += ResumeDownloadButtonOnClicked;
            Children.Add(_resumeDownloadButton);

            _progressDownloadLabel = new ExtendedLabel
            {
                Text = "DocumentsManager_Waiting".Localize(),
                FontStyle = FontStyleProvider.FSStandard
            };

            _progressDownloadLabel.TextColor = Colors.GrayTextColor();
            Children.Add(_progressDownloadLabel);
        }

        /// <summary>
        /// The button is enabled unless the percent is within 2 of 100. For example, 97.9 gives 2.1
        /// &gt; 2 and stays enabled, while 98 gives 2, which is not &gt; 2, and disables it.
        /// </summary>
        private bool CanExecuteCancelDownloadAction()
        {
            return Math.Abs(_percentDownload - 100) > 2;
        }

        private void CancelDownloadAction()
        {
            // Does nothing if no cancel command has been assigned.
            CancelDownloadCommand?.Execute(null);
        }


        /// <summary>
        /// The horizontal inset used for the bar and the buttons: the multi-select icon's width, or
        /// its selected icon's width, or 0 if neither icon exists, plus three StandardSpace.
        /// </summary>
        private double LeftMargin
        {
            get
            {
                var iconSize = MultiSelectButton.Icon?.ImageSize ?? MultiSelectButton.SelectedIcon?.ImageSize ?? SKSize.Empty;

                return iconSize.Width + AppConstants.StandardSpace * 3;
            }
        }

        public DelegateCommand CancelDownloadCommand { get; set; }

        public DelegateCommand ResumeDownloadCommand { get; set; }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            base.Draw(sender, e);

            // Grey track running from LeftMargin to width minus LeftMargin. It is 5 units tall
            // with its top 15 units above the bottom edge, and all offsets are converted with
            // ScaleDimension.
            e.Surface.Canvas.DrawRect(ScaleDimension(LeftMargin),
                e.Info.Height - ScaleDimension(15),
                e.Info.Width - ScaleDimension(2 * LeftMargin),
                ScaleDimension(5) ,
                new SKPaint
                {
                    Color = new SKColor(Colors.ConvertToByte(0.745), Colors.ConvertToByte(0.745),
                        Colors.ConvertToByte(0.745))
                });

            // The red fill is the track width × percent / 100. In right-to-left mode it is
            // anchored at the right end. For example, with width 1000 and scaled margin 50, the
            // track is 900, so 40% gives a fill 360 wide starting at x 50, or at 1000−50−360 = 590
            // when right-to-left.
            e.Surface.Canvas.DrawRect(IsRightToLeft ? (float)(e.Info.Width - ScaleDimension(LeftMargin) -  (e.Info.Width - ScaleDimension(2 * LeftMargin)) * _percentDownload / 100 ): ScaleDimension(LeftMargin),
                e.Info.Height - ScaleDimension(15),
                (float)((e.Info.Width - ScaleDimension(2 * LeftMargin)) * _percentDownload / 100),
                ScaleDimension(5),
                new SKPaint
                {
                    Color = Colors.Red.ToSKColor()
                });
        }

        /// <summary>
        /// Only flips the icon, on the main thread. Pausing or resuming the download itself goes
        /// through ResumeDownloadCommand.
        /// </summary>
        private void ResumeDownloadButtonOnClicked(object sender, EventArgs eventArgs)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _isDownloadingPaused = !_isDownloadingPaused;
                _resumeDownloadButton.Icon = _isDownloadingPaused
                    ? SvgImageProvider.DocumentsManagerResume
                    : SvgImageProvider.DocumentsManagerPause;
            });
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // The base row is laid out first, and its height becomes the top for both icons.
            // Cancel sits at width − iconWidth − LeftMargin, and resume one icon width plus a
            // StandardSpace further left.
            var separatorSize = base.OnGoodLayout(width, height, shouldLayout, measureConstraint);

            _cancelDownloadButton?.Layout(GetBounds(width - _cancelDownloadButton.Icon.ImageSize.Width - LeftMargin, separatorSize.Height, _cancelDownloadButton.Icon.ImageSize.Width, _cancelDownloadButton.Icon.ImageSize.Height));
            _resumeDownloadButton?.Layout(GetBounds(width - 2 * _resumeDownloadButton.Icon.ImageSize.Width - LeftMargin  - AppConstants.StandardSpace, separatorSize.Height,
                _resumeDownloadButton.Icon.ImageSize.Width, _resumeDownloadButton.Icon.ImageSize.Height));

            separatorSize.Height += AppConstants.StandardSpace / 2;
            if (_progressDownloadLabel != null)
            {
                // The label's measuring width leaves room for the inset on both sides and two
                // ButtonSize slots.
                var progressDownloadLabel =
                    _progressDownloadLabel.MeasureText(width - 2 * LeftMargin - 2 * AppConstants.ButtonSize - AppConstants.StandardSpace,
                        height);

                var x = IsRightToLeft ? -(width - progressDownloadLabel.Width - 2 * _resumeDownloadButton.Icon.ImageSize.Width - 3 * LeftMargin - 2 * AppConstants.StandardSpace) : LeftMargin;
                _progressDownloadLabel.Layout(GetBounds(x, separatorSize.Height,
                    width - 2 * LeftMargin - AppConstants.ButtonSize, progressDownloadLabel.Height));
                separatorSize.Height += progressDownloadLabel.Height;
            }

            // These 25 units leave room below the label for the bar, which Draw paints 15 scaled
            // units above the bottom.
            separatorSize.Height += 25;

            return separatorSize;
        }

        [SuppressMessage("ReSharper", "PossibleInvalidOperationException")]
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Detach from the previous item first, so a recycled row stops receiving another
            // file's progress.
            if (_subscribedModel != null)
            {
                _subscribedModel.DownloadProgressChanged -= ContextOnDownloadProgressChanged;
                _subscribedModel.UnsubscribeRequested -= ContextOnUnsubscribeRequested;
                _subscribedModel = null;
            }

            // Any other context leaves the row detached, showing whatever it last displayed.
            if (!(BindingContext is DocumentsManagerDownloadableFileItem dataModel))
            {
                return;
            }


            _isDownloadingPaused = dataModel.Status == DownloadStatus.Paused;
            _resumeDownloadButton.Icon = _isDownloadingPaused
                ? SvgImageProvider.DocumentsManagerResume
                : SvgImageProvider.DocumentsManagerPause;

            SetPercentDownloadValue(dataModel.PercentsReceived);
            // The percent just changed, so both buttons re-query CanExecute.
            _cancelDownloadButton?.Command.ChangeCanExecute();
            _resumeDownloadButton?.Command.ChangeCanExecute();

            if (_progressDownloadLabel != null)
            {
                // Only the Downloading status shows the downloading text; every other status shows
                // the paused text. The format is "<status> - <percent>% - <bytes>".
                _progressDownloadLabel.Text =
                    $"{((dataModel.Status == DownloadStatus.Downloading) ? "DocumentsManager_Downloading".Localize() : "DocumentsManager_Paused".Localize())} - {dataModel.PercentsReceived}% - {dataModel.BytesReceived}";
            }


            // These handlers are removed when the model raises UnsubscribeRequested or the row is rebound.
            dataModel.DownloadProgressChanged += ContextOnDownloadProgressChanged;
            dataModel.UnsubscribeRequested += ContextOnUnsubscribeRequested;
            _subscribedModel = dataModel;
        }

        private void ContextOnDownloadProgressChanged(object sender,
            DocumentManagerProgressArgs e)
        {
            // The event may arrive off the main thread, so all UI work is posted there.
            // BindingContext is read when the work runs. If it is not a downloadable item, the
            // status checks come out false, giving the pause icon and the paused text.
            Device.BeginInvokeOnMainThread(() =>
            {
                var dataModel = BindingContext as DocumentsManagerDownloadableFileItem;

                SetPercentDownloadValue(e.Percents);

                _isDownloadingPaused = dataModel?.Status == DownloadStatus.Paused;
                _resumeDownloadButton.Icon = _isDownloadingPaused
                    ? SvgImageProvider.DocumentsManagerResume
                    : SvgImageProvider.DocumentsManagerPause;

                if (_progressDownloadLabel != null)
                {
                    // A Saved status overrides the event's percent, so the label shows "100%" and
                    // the bar is drawn full.
                    if (dataModel != null && dataModel.Status == DownloadStatus.Saved)
                    {
                        _progressDownloadLabel.Text = $"100%";
                        SetPercentDownloadValue(100);
                    }
                    else
                    {
                        _progressDownloadLabel.Text =
                            $"{((dataModel?.Status == DownloadStatus.Downloading) ? "DocumentsManager_Downloading".Localize() : "DocumentsManager_Paused".Localize())} - {e.Percents}% - {e.Bytes}";
                    }
                }


                // The commands are re-queried only once the percent passes 98, the range where the
                // within-2 rule starts disabling them.
                if (_percentDownload > 98)
                {
                    _cancelDownloadButton?.Command.ChangeCanExecute();
                    _resumeDownloadButton?.Command.ChangeCanExecute();
                }
            });
        }

        private void SetPercentDownloadValue(double percent)
        {
            _percentDownload = percent;
            // Invalidate requests a repaint so Draw picks up the new bar width.
            Invalidate();
        }


        /// <summary>
        /// Detaches from the sending item even if it is not the current one. The field is cleared
        /// only when it matches.
        /// </summary>
        private void ContextOnUnsubscribeRequested(object sender, EventArgs e)
        {
            if (!(sender is DocumentsManagerDownloadableFileItem dataModel))
            {
                return;
            }

            dataModel.DownloadProgressChanged -= ContextOnDownloadProgressChanged;
            dataModel.UnsubscribeRequested -= ContextOnUnsubscribeRequested;
            if (ReferenceEquals(_subscribedModel, dataModel))
            {
                _subscribedModel = null;
            }
        }
    }
}
