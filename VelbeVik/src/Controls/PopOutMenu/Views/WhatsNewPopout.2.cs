/*
 * Popout menu listing new features. It has a header row with a title and close button, a separator
 * line, then a scroll view holding one NewFeatureButton per entry of the bound
 * WhatsNewPopoutContext. Rebinding clears the buttons this control added and builds new ones from
 * NewFeatures. Layout computes the separator's y position and Draw uses that stored value, so the
 * line is only in the right place after a layout pass; before one it sits at y 0.
 */
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Buttons;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.Base;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using NGraphics;
using NGraphics.Interfaces;
using Xamarin.Forms;
using Point = NGraphics.Point;
using Size = Xamarin.Forms.Size;

namespace VelbeVik.Controls.PopoutMenu.Views
{
    public class WhatsNewPopout : PopoutMenuBase
    {
        /// <summary>
        /// Vertical gap left between the header band and the scroll view for the separator line.
        /// </summary>
        private const double SeparatorSize = 2.0;

        private readonly TileButton2 _closeButton;
        private readonly List<NewFeatureButton> _features;
        /// <summary>
        /// Feature buttons go into this layout, which is the scroll view's content, so the list
        /// scrolls while the header stays fixed.
        /// </summary>
        private readonly BasicDynamicLayout _stack;
        private readonly ScrollView _scrollView;

        private double _separatorPosition;

        public WhatsNewPopout()
        {
            BackgroundColor = AppConstants.ColorWhite;

            TitleLabel.FontStyle = FontStyleProvider.FSTileTitle;
            TitleLabel.Text = "WhatsNew_Title".Localize();
            TitleLabel.Ellipsis = EllipsisMode.SingleLineEllipsis;

            Children.Add(TitleLabel);

            _closeButton = new TileButton2
            {
                Text = "WhatsNew_Close".Localize(),
                FontStyle = FontStyleProvider.FSTileTitle
            };

            _features = new List<NewFeatureButton>();

            Children.Add(_closeButton);

            _scrollView = new ScrollView();
            _stack = new BasicDynamicLayout();
            _scrollView.Content = _stack;

            Children.Add(_scrollView);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (!(BindingContext is WhatsNewPopoutContext popoutContext))
            {
                return;
            }

            _closeButton.Command = popoutContext.CloseCommand;

            // Only the buttons tracked in _features are removed, which clears the previous list
            // from the stack before the new one is built.
            foreach (var feature in _features)
            {
                _stack.Children.Remove(feature);
            }
            _features.Clear();

            foreach (var changeDescription in popoutContext.NewFeatures)
            {
                var featureButton = new NewFeatureButton
                {
                    BindingContext = changeDescription
                };

                _features.Add(featureButton);
                _stack.Children.Add(featureButton);
            }

            // Turns off the last item's separator, if the context has any new features.
            if (_features.Count > 0)
            {
                _features.Last().HasSeparator = false;
            }
        }

        public override void Draw(ICanvas canvas, Rect rect)
        {
            // Draws the separator across the full width at the y stored by the last layout.
            canvas.DrawLine(
                new Point(rect.X, _separatorPosition),
                new Point(rect.X + rect.Width, _separatorPosition),
                PenDefinitionProvider.FramePen);
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // Measure needed space
            var titleSize = TitleLabel.MeasureText(width, height);
            // The close button is measured with unbounded height so that its natural height sets
            // the header band.
            var closeButtonSize = _closeButton.Measure(width, double.PositiveInfinity).Request;

            var yPos = AppConstants.StandardSpace;

            // Header band height is the larger of the title height plus StandardSpace and the
            // close button height. Example: a title of 30, StandardSpace 8 and a button of 44 give
            // 44. The separator then lands at 52 and the scroll view starts at 54.
            var topHeight = System.Math.Max(titleSize.Height + AppConstants.StandardSpace, closeButtonSize.Height);

            // Title
            if (shouldLayout)
            {
                // Small screens left-align the title at the content margin, and otherwise it is
                // centred. Both header controls are centred vertically within 0..topHeight, while
                // the separator sits StandardSpace below the end of that band.
                var x = AppConstants.IsSmallScreen ? AppConstants.ContentMargin : (width - titleSize.Width) / 2;
                TitleLabel.Layout(
                    GetBounds(
                        new Xamarin.Forms.Point(x,
                        (topHeight - titleSize.Height) / 2),
                        titleSize));
            }

            // Close
            if (shouldLayout)
            {
                _closeButton.Layout(
                    GetBounds(
                        new Xamarin.Forms.Point(
                            width - AppConstants.ContentMargin - closeButtonSize.Width,
                            (topHeight - closeButtonSize.Height) / 2),
                        closeButtonSize));
            }
            // From here yPos also sets _separatorPosition, which is written on measure passes as
            // well as layout passes.
            yPos += topHeight;

            // Separator
            _separatorPosition = yPos;
            yPos += SeparatorSize;

            // Content
            if (shouldLayout)
            {
                // The scroll view fills the rest of the height below the separator gap.
                _scrollView.Layout(new Rectangle(0, yPos, width, height - yPos));
            }

            return new Size(width, height);
        }
    }
}
