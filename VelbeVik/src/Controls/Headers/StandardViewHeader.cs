/*
 * A page header that stacks optional breadcrumbs, a title and a word-wrapped subtitle, with
 * ContentMargin as padding on every side. BreadcrumbsVisible marks the layout dirty, and the
 * layout pass shows or hides the breadcrumbs to match. Children are positioned whether or not
 * performLayout is set, and the returned height is truncated to a whole number.
 */
using System;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.Headers
{
    public class StandardViewHeader : TileButtonBase2
    {
        private bool _breadcrumbsVisible;
        /// <summary>
        /// Shown or hidden by the layout pass, according to BreadcrumbsVisible.
        /// </summary>
        protected BreadcrumbsHeader BreadCrumbs;

        protected ExtendedLabel SubtitleLabel;

        public StandardViewHeader()
        {
            _breadcrumbsVisible = true;
            BackgroundColor = Colors.ControlsBackgroundColor();

            BreadCrumbs = new BreadcrumbsHeader();
            Children.Add(BreadCrumbs);
            TitleLabel.TextColor = Colors.BaseTextColor();

            SubtitleLabel = new ExtendedLabel
            {
                HorizontalTextAlignment = TextAlignment.Start
            };

            TitleLabel.FontStyle = FontStyleProvider.FSHeader;
            SubtitleLabel.FontStyle = FontStyleProvider.FSStandard;
            SubtitleLabel.TextColor = Colors.BaseTextColor();
            SubtitleLabel.LineBreakMode = LineBreakMode.WordWrap;


            Children.Add(SubtitleLabel);
        }

        public bool BreadcrumbsVisible
        {
            get => _breadcrumbsVisible;

            set
            {
                _breadcrumbsVisible = value;
                MakeDirty();
            }
        }

        protected override bool IsDrawable => false;

        protected override Size OnGoodLayout(double width, double height, bool performLayout, MeasureConstraint measureConstraint)
        {
            //Measure the subtitle according with the margins
            var subtitleSize = SubtitleLabel.MeasureText(width - 2 * AppConstants.ContentMargin,
                double.PositiveInfinity);

            var x = AppConstants.ContentMargin;

            var y = AppConstants.ContentMargin;

            // Visible breadcrumbs add their measured height plus one StandardSpace before the
            // title.
            if (BreadcrumbsVisible)
            {
                BreadCrumbs.IsVisible = true;
                var breadcrumbSize = BreadCrumbs.GoodMeasure(width - 2 * AppConstants.ContentMargin,
                    double.PositiveInfinity, MeasureConstraint.Width);
                BreadCrumbs.Layout(GetBounds(x, y, breadcrumbSize.Width, breadcrumbSize.Height));

                y += breadcrumbSize.Height;

                y += AppConstants.StandardSpace;
            }
            else
            {
                BreadCrumbs.IsVisible = false;
            }

            var titleSize = TitleLabel.MeasureText(width - 2 * AppConstants.ContentMargin,
                double.PositiveInfinity);
            TitleLabel.Layout(GetBounds(x, y, width - 2 * x, titleSize.Height));

            y += titleSize.Height;

            // A subtitle that is empty or only whitespace is not placed and adds no height.
            if (!string.IsNullOrWhiteSpace(SubtitleLabel.Text))
            {
                SubtitleLabel.Layout(GetBounds(x, y, width - 2 * x, subtitleSize.Height));

                y += subtitleSize.Height;
            }

            // Adds a bottom margin equal to ContentMargin. For example, margin 16, breadcrumbs 20,
            // space 8, title 30 and no subtitle give 16+20+8+30+16 = 90.
            y += x;

            // Drops the fractional part, so 90.6 becomes 90.
            return new Size(width, Math.Truncate(y));
        }
    }
}
