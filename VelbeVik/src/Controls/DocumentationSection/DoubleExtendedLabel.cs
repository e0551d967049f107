/*
 * Two-column label row: a bold, uppercased title in a fixed 115-unit column with the details text
 * beside it, placed on the opposite sides in right-to-left layouts. MeasureControl sizes the row
 * from the details text at a given width, and LayoutChildren reuses the sizes it has cached.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Other;
using VelbeVik.Utilities;
using System;
using Xamarin.Forms;

namespace VelbeVik.Controls.DocumentationSection
{
    public class DoubleExtendedLabel : SimpleAbsolute
    {
        private readonly ExtendedLabel _titleLabel;
        private readonly ExtendedLabel _detailsLabel;
        private const double SpaceForTitle = 115;
        /// <summary>
        /// Cached measurements; a size below 1 counts as not yet measured.
        /// </summary>
        private Size _detailsLabelSize;
        private Size _titleLabelSize;

        public DoubleExtendedLabel()
        {
            _titleLabel = new ExtendedLabel
            {
                FontStyle = () => FontStyleProvider.ScaleFont(10, 11, 9, 9, FontStyle.FontWeight.Bold, 0.71),
                TextColor = Colors.LightGrayTextColor(),
                Ellipsis = EllipsisMode.SingleLineEllipsis,
                FontAttributes = FontAttributes.Bold
            };

            Children.Add(_titleLabel);

            _detailsLabel = new ExtendedLabel
            {
                FontStyle = () => FontStyleProvider.ScaleFont(10, 11, 9, 9, FontStyle.FontWeight.Regular, 0.71),
                TextColor = Colors.BaseTextColor(),
                Ellipsis = EllipsisMode.MultiLineClip,
                VerticalTextAlignment = TextAlignment.Center
            };

            Children.Add(_detailsLabel);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The title is measured once and then kept, so later changes to the title text or the
            // width do not remeasure it.
            if (_titleLabelSize.Height < 1)
            {
                _titleLabelSize = _titleLabel.MeasureText(width, double.PositiveInfinity);
            }
            _titleLabel.Layout(new Rectangle(AppConstants.IsRightToLeft ? width - _titleLabelSize.Width : 0, 0, _titleLabelSize.Width, height));

            if (_detailsLabelSize.Width < 1)
            {
                _detailsLabelSize = _detailsLabel.MeasureText(width, double.PositiveInfinity);
            }
            // In left-to-right layouts the details start after the title column; the width always
            // leaves out that column and one spacing.
            _detailsLabel.Layout(new Rectangle(
                AppConstants.IsRightToLeft ? 0 : SpaceForTitle,
                Device.RuntimePlatform != "UWP" ? 0.5 : 1,//Just a fix for UWP Label height
                width - SpaceForTitle - AppConstants.StandardSpace,
                height));
        }

        public string TitleText
        {
            get => _titleLabel.Text;
            // Uppercases the text and appends a colon if it has none, so "Name" and "Name:" both
            // become "NAME:". A null value throws here.
            set => _titleLabel.Text = value.EndsWith(":") ? value.ToUpper() : value.ToUpper() + ":";
        }

        public string DetailsText
        {
            get => _detailsLabel.Text;
            set => _detailsLabel.Text = value;
        }

        public Size MeasureControl(double width, double height)
        {
            if (_titleLabelSize.Height < 1)
            {
                _titleLabelSize = _titleLabel.MeasureText(100, double.PositiveInfinity);
            }
            // The details are remeasured on every call, within the width left after the title
            // column and one spacing.
            _detailsLabelSize = _detailsLabel.MeasureText(width - SpaceForTitle - AppConstants.StandardSpace, double.PositiveInfinity);

            // Example: details measured at 200 by 30 with a title 14 high give a size 315 plus the
            // spacing wide and 30 high.
            return new Size(_detailsLabelSize.Width + SpaceForTitle + AppConstants.StandardSpace, Math.Max(_detailsLabelSize.Height, _titleLabelSize.Height));
        }
    }
}
