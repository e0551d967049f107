/*
 * A full-page error view. An error icon, a title, a description and one button are centred
 * horizontally inside a bordered frame. Layout computes the content block height and centres it
 * vertically. When the space is too small, it pins the block near the top instead. Layout also
 * stores the icon's top edge, which Draw uses together with the frame and border rectangles. The
 * button text depends on whether the app runs on UWP, and its command is exposed through Command.
 */
using Xamarin.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using VelbeVik.Services.Utilities;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Utilities.Image;

namespace VelbeVik.Controls
{
    public class ExceptionControl : TileButtonBase2
    {
        #region Fields

        private readonly ExtendedLabel _descriptionLabel;

        private readonly double _buttonHeight;
        private readonly TileButton2 _button;
        private readonly ImageProxy _icon;
        private double _contentHeight;

        private double _imageRectangleTop;

        #endregion

        #region Constructor
        public ExceptionControl()
        {
            _buttonHeight = AppConstants.PushButtonHeight;

            // FrameSize defaults to the content margin. It sets both the inset of the drawn frame
            // and the gap under the button.
            FrameSize = AppConstants.ContentMargin;
            BackgroundColor = Colors.BackgroundColor();
            _icon = SvgImageProvider.ErrorIconSource;

            TitleLabel.Text = "ErrorPage_Title".Localize();
            TitleLabel.FontStyle = FontStyleProvider.FSStandardBoldSingleLine;

            _descriptionLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                Text = "ErrorPage_Description".Localize()
            };
            Children.Add(_descriptionLabel);
            _button = new TileButton2
            {
                Kind = TileButton2.TileButtonStyle.WireFrame,
                WrapText = false,
                Text = Device.RuntimePlatform == Device.UWP ? "ErrorPage_CloseApp".Localize() : "ErrorPage_GoToDashboard".Localize()
            };
            Children.Add(_button);
        }
        #endregion Constructor

        protected override bool IsDrawable => true;

        /// <summary>
        /// Forwards straight to the inner button, so binding Command wires the single action on the
        /// page.
        /// </summary>
        public DelegateCommand Command
        {
            get => _button.Command;
            set => _button.Command = value;
        }

        public double FrameSize { get; set; }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {

            var frameInnerSpacing = AppConstants.ContentMargin;

            // Title, description and button are all measured with two frame spacings removed from
            // each side, minus the safe area.
            var titleRequest = TitleLabel.MeasureText(width - 4 * frameInnerSpacing - SafeArea.HorizontalMargins, double.PositiveInfinity);
            var descRequest = _descriptionLabel.MeasureText(width - 4 * frameInnerSpacing - SafeArea.HorizontalMargins, double.PositiveInfinity);
            var buttonRequest = _button.GoodMeasure(width - 4 * frameInnerSpacing - SafeArea.HorizontalMargins, _buttonHeight);

            // The 2.5 spacings account for the gap above the title, half a gap before the
            // description and a full gap before the button.
            _contentHeight = titleRequest.Height + descRequest.Height + _buttonHeight + _icon.ImageSize.Height + 2.5 * frameInnerSpacing;

            if (double.IsInfinity(height))
            {
                // On an unbounded measure, the parent's current height is used instead. Without a
                // parent view, the height becomes 0, which takes the top-pinned branch below.
                height = (Parent as View)?.Height ?? 0;
            }

            var localY = (height - _contentHeight - SafeArea.Bottom) / 2 + _icon.ImageSize.Height + frameInnerSpacing;

            // Centring is dropped when the block plus the bottom safe area and two frame sizes
            // would not fit. The icon then starts two spacings from the top.
            if (height < _contentHeight + SafeArea.Bottom + 2 * FrameSize)
            {
                localY = 2 * frameInnerSpacing + _icon.ImageSize.Height;
            }

            // Kept for Draw, which places the icon so that its bottom meets the title's top.
            _imageRectangleTop = localY - _icon.ImageSize.Height;

            TitleLabel.Layout(GetBounds((width - titleRequest.Width) / 2, localY, titleRequest.Width, titleRequest.Height));
            localY += titleRequest.Height + frameInnerSpacing / 2;

            _descriptionLabel.Layout(GetBounds((width - descRequest.Width) / 2, localY, descRequest.Width, descRequest.Height));
            localY += descRequest.Height + frameInnerSpacing;

            _button.Layout(GetBounds((width - buttonRequest.Width) / 2, localY, buttonRequest.Width, buttonRequest.Height));
            // The returned height adds the frame size under the button, so the drawn frame
            // encloses it.
            localY += _buttonHeight + frameInnerSpacing + FrameSize;
            return new Size(width, localY);
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            var frameSizeScaled = ScaleDimension(FrameSize);
            // The frame rectangle is inset by the scaled FrameSize on all sides, and also by the
            // left and right safe area.
            var bigBorderedRectangle = new SKRect(e.Info.Rect.Left + frameSizeScaled + (float)SafeArea.Left, e.Info.Rect.Top + frameSizeScaled,
                e.Info.Rect.Right - frameSizeScaled - (float)SafeArea.Right, e.Info.Rect.Bottom - frameSizeScaled);
            var innerBorderedRectangle = bigBorderedRectangle.RectBorder(1);

            e.Surface.Canvas.DrawRect(bigBorderedRectangle, Colors.BorderColor().ToSKColor().ToPaint());
            // The background is painted over a RectBorder(1) of the frame. The border colour shows
            // only where the two rectangles differ.
            e.Surface.Canvas.DrawRect(innerBorderedRectangle, Colors.BackgroundColor().ToSKColor().ToPaint());

            // The icon is centred on the control's Width at the top stored by the last layout
            // pass, so Draw depends on layout having run.
            _icon?.DrawIcon(e.Surface.Canvas, true,
                new SKPoint((float) (Width - _icon.ImageSize.Width) / 2, (float) _imageRectangleTop));
        }
    }
}
