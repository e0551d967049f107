/*
 * A tile that draws a bold title with an optional subtitle underneath, one above the other.
 * Spacing above, below and at the sides comes from delegates that are read on every layout pass;
 * top and bottom default to zero and the side margin to ContentMargin. Setting Title or Subtitle
 * calls MakeDirty. The constructor flag selects either a hyperlink-capable subtitle label with the
 * subtitle font or a plain label with the tile subtitle font.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using System;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products
{
    public class ProductTitleBar : ReusableTileButton
    {
        private readonly ExtendedLabel _subtitleLabel;

        public ProductTitleBar(bool useLabelWithHyperLink = true)
        {
            BackgroundColor = Colors.BackgroundColor();

            TitleLabel.FontStyle = FontStyleProvider.FSTitle;
            TitleLabel.TextColor = Colors.BaseTextColor();
            TitleLabel.IsSelectable = true;
            if (useLabelWithHyperLink)
            {
                _subtitleLabel = new ExtendedLabelWithHyperlink { IsSelectable = true, FontStyle = FontStyleProvider.FSSubTitle, TextColor = Colors.BaseTextColor(), HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Start };
            }
            else
            {
                _subtitleLabel = new ExtendedLabel { IsSelectable = true, FontStyle = FontStyleProvider.FSTileSubtitle, TextColor = Colors.BaseTextColor(), HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Start };
            }
            Children.Add(_subtitleLabel);
            TitleLabel.HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Start;
            TitleLabel.Bold = true;

            // Zero defaults; callers can replace these delegates to add vertical spacing.
            TopSpacing = () => 0;
            BottomSpacing = () => 0;
        }

        protected override bool IsDrawable => true;

        public string Title
        {
            get => TitleLabel.Text;
            set
            {
                TitleLabel.Text = value;
                MakeDirty();
            }
        }

        public string Subtitle
        {
            get => _subtitleLabel.Text;
            set
            {
                _subtitleLabel.Text = value;
                MakeDirty();
            }
        }

        /// <summary>
        /// Added between title and subtitle only when a subtitle is present.
        /// </summary>
        public double MarginBetweenTitleAndSubtitle { get; set; }

        public Func<FontStyle> SubtitleFontStyle
        {
            get => _subtitleLabel.FontStyle;
            set => _subtitleLabel.FontStyle = value;
        }

        public Func<double> TopSpacing { get; set; }
        public Func<double> BottomSpacing { get; set; }
        public Func<double> Margin { get; set; } = () => AppConstants.ContentMargin;

        /// <summary>
        /// Y of the title's top edge, recorded on every pass, including measure-only passes.
        /// </summary>
        public double TitlePosition { get; private set; }

        /// <summary>
        /// Title above subtitle, both inset by Margin, between TopSpacing and BottomSpacing.
        /// TitlePosition is where the title line starts.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var margin = Margin();
            var textWidth = width - 2 * margin;
            var y = TopSpacing();
            TitlePosition = y;

            var titleSize = TitleLabel.MeasureText(textWidth);
            if (shouldLayout)
            {
                TitleLabel.Layout(GetBounds(margin, y, titleSize.Width, titleSize.Height));
            }
            y += titleSize.Height;

            // An empty subtitle skips both the gap and the label, so the height is the title plus
            // the top and bottom spacing.
            if (!string.IsNullOrEmpty(Subtitle))
            {
                y += MarginBetweenTitleAndSubtitle;
                var subtitleSize = _subtitleLabel.MeasureText(textWidth);
                if (shouldLayout)
                {
                    _subtitleLabel.Layout(GetBounds(margin, y, subtitleSize.Width, subtitleSize.Height));
                }
                y += subtitleSize.Height;
            }

            // Rounded up to a whole unit; for example, 10 + 23.4 + 4 + 18.2 + 0 = 55.6 becomes 56.
            return new Size(width, Math.Ceiling(y + BottomSpacing()));
        }
    }
}
