/*
 * Shows one justified, selectable, word-wrapped text in the tile's title label. The text is inset
 * by the safe area and the content margin, with two StandardSpace above and below.
 */
using System;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products
{
    public class DescriptionSection : ReusableTileButton
    {
        private double _previousWidth;

        public DescriptionSection()
        {
            TitleLabel.FontStyle = FontStyleProvider.FSStandard;
            TitleLabel.LineBreakMode = LineBreakMode.WordWrap;
            TitleLabel.HorizontalTextAlignment = TextAlignment.Start;
            TitleLabel.Justify = true;
            TitleLabel.IsSelectable = true;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            //Layout poses challenges in this view, we need to check for width changes even though it should not be needed.
            if (_previousWidth > 0 && Math.Abs(_previousWidth - width) > 1)
            {
                // The first allocation and changes of one unit or less are ignored; a larger width
                // change forces the wrapped text to be measured again.
                MakeDirty();
            }
            _previousWidth = width;
            base.OnSizeAllocated(width, height);
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // Text is measured at the width left after both safe-area margins and two content
            // margins, then both dimensions are rounded up.
            var measureSize = TitleLabel.MeasureText(width - SafeArea.HorizontalMargins - AppConstants.ContentMargin * 2, height);
            RoundSize(ref measureSize);
            if (shouldLayout)
            {
                TitleLabel.Layout(GetBounds(new Point(SafeArea.Left + AppConstants.ContentMargin, 2 * AppConstants.StandardSpace), measureSize));
            }
            
            // Example: a text height of 40.2 rounds to 41, and with a StandardSpace of 8 the
            // section is 41 + 32 = 73 tall.
            return new Size(width, measureSize.Height + AppConstants.StandardSpace * 4);
        }

        private void RoundSize(ref Size size)
        {
            size.Height = Math.Ceiling(size.Height);
            size.Width = Math.Ceiling(size.Width);
        }
    }
}
