/*
 * Draws a scanner frame: four black boxes mask everything except a rectangular window, four corner
 * markers outline that window, and a caption sits centred below it. The constructor only creates
 * the children and adds them. Every position and size is recomputed in LayoutChildren from the
 * overlay's current width and height. Opacity reaches the boxes at the next layout pass, while
 * BorderColor is pushed to the corners at once.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.SubViews.Base;
using VelbeVik.Utilities;
using Xamarin.Forms;
using AbsoluteLayout = VelbeVik.SubViews.Base.AbsoluteLayout;

namespace VelbeVik.SubViews.Others
{
    public class BarcodeScannerOverlay : AbsoluteLayout
    {
        private readonly AbsoluteLayout _topBox;
        private readonly AbsoluteLayout _leftBox;
        private readonly AbsoluteLayout _rightBox;
        private readonly AbsoluteLayout _bottomBox;
        private readonly ExtendedLabel _label;

        private readonly Corner _topLeftCorner;
        private readonly Corner _topRightCorner;
        private readonly Corner _bottomRightCorner;
        private readonly Corner _bottomLeftCorner;

        public BarcodeScannerOverlay()
        {
            BackgroundColor = Color.Transparent;

            _topBox = new AbsoluteLayout { BackgroundColor = Colors.Black };
            _leftBox = new AbsoluteLayout { BackgroundColor = Colors.Black };
            _rightBox = new AbsoluteLayout { BackgroundColor = Colors.Black };
            _bottomBox = new AbsoluteLayout { BackgroundColor = Colors.Black };

            _topLeftCorner = new Corner(CornerOrientation.TopLeft) { LineColor = Colors.ControlsBackgroundColor() };
            _topRightCorner = new Corner(CornerOrientation.TopRight) { LineColor = Colors.ControlsBackgroundColor() };
            _bottomRightCorner = new Corner(CornerOrientation.BottomRight) { LineColor = Colors.ControlsBackgroundColor() };
            _bottomLeftCorner = new Corner(CornerOrientation.BottomLeft) { LineColor = Colors.ControlsBackgroundColor() };

            _label = new ExtendedLabel
            {
                TextColor = Colors.DarkGrayTextColor(),
                HorizontalTextAlignment = TextAlignment.Center,
                FontStyle = FontStyleProvider.FSStandard
            };

            // In Xamarin.Forms, children added later are drawn over earlier ones, so the corners
            // and the label appear on top of the black boxes. The corners reach past the window
            // edge into those boxes.
            Children.Add(_topBox);
            Children.Add(_leftBox);
            Children.Add(_rightBox);
            Children.Add(_bottomBox);

            Children.Add(_topLeftCorner);
            Children.Add(_topRightCorner);
            Children.Add(_bottomRightCorner);
            Children.Add(_bottomLeftCorner);

            Children.Add(_label);

            // Sets this class's own Opacity property, so 0.4 reaches the four boxes when
            // UpdateOpacity runs; the corners and the label do not take it.
            Opacity = 0.4;
        }

        /// <summary>
        /// Read only by UpdateOpacity, so a change becomes visible on the boxes only at the next
        /// LayoutChildren call.
        /// </summary>
        public double Opacity
        {
            get;
            set;
        }

        public string Caption
        {
            get { return _label.Text; }
            set { _label.Text = value; }
        }

        public Color BorderColor
        {
            // Only the top-left corner is read; it matches the others as long as their colour is
            // changed through this setter.
            get { return _topLeftCorner.LineColor; }
            set
            {
                _topLeftCorner.LineColor = value;
                _topRightCorner.LineColor = value;
                _bottomRightCorner.LineColor = value;
                _bottomLeftCorner.LineColor = value;
            }
        }

        /// <summary>
        /// The base handling is not called, so a child's measure change is not reacted to here;
        /// geometry changes only when LayoutChildren runs.
        /// </summary>
        protected sealed override void OnChildMeasureInvalidated()
        {
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            UpdateOpacity();

            // Example for 400 by 800: top band 128, each side box 75 wide, window 250 wide and 100
            // high, corners 25, and the bottom box runs from y 228 for 572. The window height is
            // taken from the width, so it does not follow the height.
            var topHeight = 0.16 * height;//16%
            var sideWidth = 0.375 * width / 2;//37.5% and shared between two

            var scanHeight = 0.25 * width;//25% width and height

            var cornerSize = scanHeight / 4;
            var bottomHeight = height - topHeight - scanHeight;

            _topBox.Layout(new Rectangle(0, 0, width, topHeight));

            _leftBox.Layout(new Rectangle(0, topHeight, sideWidth, scanHeight));
            _rightBox.Layout(new Rectangle(width - sideWidth, topHeight, sideWidth, scanHeight));
            _bottomBox.Layout(new Rectangle(0, topHeight + scanHeight, width, bottomHeight));

            // The left corners are shifted up and left by StandardSpace. The right corners have
            // their right edge on the window's right edge, and the bottom corners end on the
            // window's bottom edge.
            _topLeftCorner.Layout(new Rectangle(sideWidth - AppConstants.StandardSpace, topHeight - AppConstants.StandardSpace, cornerSize, cornerSize));
            _topRightCorner.Layout(new Rectangle(width - sideWidth - cornerSize, topHeight - AppConstants.StandardSpace, cornerSize, cornerSize));
            _bottomRightCorner.Layout(new Rectangle(width - sideWidth - cornerSize, topHeight + scanHeight - cornerSize, cornerSize, cornerSize));
            _bottomLeftCorner.Layout(new Rectangle(sideWidth - AppConstants.StandardSpace, topHeight + scanHeight - cornerSize, cornerSize, cornerSize));

            // Measured against the width minus one ContentMargin on each side, with unlimited
            // height, then centred horizontally and placed one ContentMargin below the window.
            var labelSize = _label.MeasureText(width - AppConstants.ContentMargin * 2, double.PositiveInfinity);
            _label.Layout(new Rectangle((width - labelSize.Width) / 2, topHeight + scanHeight + AppConstants.ContentMargin,
                labelSize.Width,
                labelSize.Height));
        }

        private void UpdateOpacity()
        {
            _topBox.Opacity = Opacity;
            _leftBox.Opacity = Opacity;
            _rightBox.Opacity = Opacity;
            _bottomBox.Opacity = Opacity;
        }
    }
}
