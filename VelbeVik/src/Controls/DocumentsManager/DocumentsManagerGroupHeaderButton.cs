/*
 * A group header for the documents list: a larger title plus an optional red "cancel all" button
 * on the right. The button is created, replaced or removed through the write-only
 * CancelAllDownloadsCommand property. The header height is the largest of the icon height plus two
 * spaces, the title height and the button height, with TopOffset added as space above. Setting
 * IconSource or TopOffset triggers a repaint.
 */
using VelbeVik.Controls.AZView;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.DocumentsManager
{
    public class DocumentsManagerGroupHeaderButton : AZViewCellHeaderButton
    {
        private NewButton _cancelAllDownloadsButton;

        /// <summary>
        /// Extra space above the content. It is included in the returned height and shifts the
        /// title down.
        /// </summary>
        private double _topOffset;

        /// <summary>
        /// In this layout only the icon's size is used: its height sets the minimum header height
        /// and its width narrows the title.
        /// </summary>
        private ImageProxy _iconSource = SvgImageProvider.SelectedMarkInactiveImageSource;

        public DocumentsManagerGroupHeaderButton()
        {
            TitleLabel.FontStyle = FontStyleProvider.FSLarger;
        }

        public ImageProxy IconSource
        {
            get => _iconSource;
            set
            {
                _iconSource = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Setter only. Each assignment discards the old button, so the button's command always
        /// matches the last value set.
        /// </summary>
        public DelegateCommand CancelAllDownloadsCommand
        {
            // Each assignment removes the earlier button; a non-null command then adds a new one.
            set
            {
                if (_cancelAllDownloadsButton != null)
                {
                    Children.Remove(_cancelAllDownloadsButton);
                    _cancelAllDownloadsButton = null;
                }

                if (value == null)
                {
                    return;
                }

                _cancelAllDownloadsButton = new NewButton
                {
                    BackgroundFillColor = Colors.RedSelectedButtonColor(),
                    FontStyle = FontStyleProvider.FSIconBold,
                    Text = "DownloadManager_CancellAll".Localize(),
                    Command = value
                };
                Children.Add(_cancelAllDownloadsButton);
            }
        }

        public double TopOffset
        {
            get => _topOffset;
            set
            {
                _topOffset = value;
                Invalidate();
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool performLayout, MeasureConstraint measureConstraint)
        {
            // The height starts at the icon height plus two StandardSpace and is then raised to
            // the title or button height. For example, icon 24 and space 8 give 40; a title of 30
            // keeps 40; a button of 44 raises it to 44.
            var imageHeight = IconSource?.ImageSize.Height ?? 0;
            double bestHeight = imageHeight + 2 * AppConstants.StandardSpace;
            // The title width excludes four spaces and the icon width. A zero or negative result
            // is measured as unbounded.
            var titleWidth = width - AppConstants.StandardSpace * 4 - (IconSource?.ImageSize.Width ?? 0);

            var titleSize = TitleLabel.MeasureText(titleWidth > 0 ? titleWidth : double.PositiveInfinity, double.PositiveInfinity);

            bestHeight = System.Math.Max(bestHeight, titleSize.Height);


            if (_cancelAllDownloadsButton != null)
            {
                var cancelAllDownloadsButtonSize = _cancelAllDownloadsButton.Measure(titleWidth,
                    double.PositiveInfinity).Request;

                bestHeight = System.Math.Max(bestHeight, cancelAllDownloadsButtonSize.Height);

                if (performLayout)
                {
                    // The button is right-aligned with two spaces of margin and centred over the
                    // whole header including TopOffset. For example, bestHeight 44, TopOffset 16
                    // and button 40 give y = 10, while a 30-high title gets y = 16 + 7 = 23.
                    _cancelAllDownloadsButton.Layout(GetBounds(width - 2 * AppConstants.StandardSpace - cancelAllDownloadsButtonSize.Width, (bestHeight + TopOffset - cancelAllDownloadsButtonSize.Height) / 2, cancelAllDownloadsButtonSize.Width, cancelAllDownloadsButtonSize.Height));
                }
            }

            if (performLayout)
            {
                TitleLabel.Layout(GetBounds(2 * AppConstants.StandardSpace, TopOffset + (bestHeight - titleSize.Height) / 2,
                    titleSize.Width, titleSize.Height));
            }

            return new Size(width, bestHeight + TopOffset);
        }
    }
}
