/*
 * A header tile, not drawn itself, that stacks a bold title label and a bold subtitle label and
 * insets them by the content margin. The constructor styles the inherited title label and adds the
 * subtitle label to Children. The Subtitle property reads and writes that label's text directly.
 * The layout override measures both labels, places them when asked to, and returns their combined
 * height.
 */
using System;
using VelbeVik.Controls;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using VelbeVik.Utilities.Image;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Documents
{
    public class DocumentsListHeader : TileButtonBase2
    {
        private readonly ExtendedLabel _subtitleLabel;

        public DocumentsListHeader()
        {
            _subtitleLabel = new ExtendedLabel
                             {
                                 Bold      = true,
                                 FontStyle = FontStyleProvider.FSStandard
                             };

            TitleLabel.Bold                     = true;
            TitleLabel.FontStyle                = FontStyleProvider.FSTitle;

            Children.Add(_subtitleLabel);
        }

        protected override bool IsDrawable
        {
            get => false;
        }

        public string Subtitle
        {
            get => _subtitleLabel.Text;
            set => _subtitleLabel.Text = value;
        }

        protected override Size OnGoodLayout(Double width, Double height, Boolean shouldLayout, MeasureConstraint measureConstraint)
        {
            // One margin is taken off because both labels start at x = ContentMargin. For example,
            // a width of 320 with a margin of 16 leaves 304 for the text to wrap in.
            Double innerWidth = width - AppConstants.ContentMargin;

            // The height is unbounded, so each label reports the natural height of its wrapped
            // text.
            Size titleSize = TitleLabel.MeasureText(innerWidth, Double.PositiveInfinity);
            Size subtitleSize = _subtitleLabel.MeasureText(innerWidth, Double.PositiveInfinity);

            if (shouldLayout)
            {
                TitleLabel.Layout(    GetBounds(new Point(AppConstants.ContentMargin, AppConstants.ContentMargin), titleSize   ));
                _subtitleLabel.Layout(GetBounds(new Point(AppConstants.ContentMargin, AppConstants.ContentMargin + titleSize.Height + AppConstants.StandardSpace), subtitleSize));
            }

            // The height is the top margin plus title, space and subtitle, with no margin added
            // below. For example, 16 + 20 + 8 + 16 gives 60.
            return new Size(width, titleSize.Height + subtitleSize.Height + AppConstants.StandardSpace + AppConstants.ContentMargin);
        }
    }
}
