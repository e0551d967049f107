/*
 * A tile-based view that stacks an optional bold subtitle above a body label that supports
 * hyperlinks. Both labels are selectable and use the base text color. The public properties pass
 * straight through to the two labels. The layout override measures both labels and places them top
 * to bottom, starting at the left edge.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using System;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Business.DataPreparation.Strategies
{
    public class BusinessParagraphView : TileButtonBase2
    {
        private readonly ExtendedLabel _titleLabel;
        private readonly ExtendedLabelWithHyperlink _label;

        public BusinessParagraphView()
        {
            _label = new ExtendedLabelWithHyperlink { IsSelectable = true, TextColor = Colors.BaseTextColor() };
            _titleLabel = new ExtendedLabel { IsSelectable = true, TextColor = Colors.BaseTextColor(), FontStyle = FontStyleProvider.FSOurBusinessStandardSubtitleBold};
            Children.Add(_titleLabel);
            Children.Add(_label);
        }

        protected override bool IsDrawable => false;

        public Func<FontStyle> FontSize
        {
            get => _label.FontStyle;
            set => _label.FontStyle = value;
        }

        public string LabelText
        {
            get => _label.Text;
            set => _label.Text = value;
        }

        public string Title
        {
            get => _titleLabel.Text;
            set => _titleLabel.Text = value;
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var start = 0.0;
            // When the title is empty, both the title and its gap of one third of StandardSpace
            // are skipped, so the body starts at the top.
            if (!string.IsNullOrEmpty(_titleLabel.Text))
            {
                var textSize = _titleLabel.MeasureText(width, height);
                _titleLabel.Layout(GetBounds(0, 0, textSize.Width, textSize.Height));
                start += textSize.Height + AppConstants.StandardSpace/3f;
            }
            var size = _label.MeasureText(width, height);
            _label.Layout(GetBounds(0, start, size.Width, size.Height));
            start += size.Height;
            // The reported width is the body's measured width only, even if the title is wider.
            // The height is the title height, plus the gap, plus the body height. For example, a
            // title 20 high with StandardSpace 12 puts the body at 24, and a body 40 high makes
            // the total 64.
            return new Size(size.Width, start);
        }
    }
}
