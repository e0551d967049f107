/*
 * Tile button for one sticky-header subsection. It shows a single-line, start-aligned title, and
 * its command, which can run only while unselected, raises ClickEvent. It paints its background by
 * selected and hover state, with border lines on its right and bottom, and sizes itself around the
 * title text. Layout measures the title once and caches it. It reports the size through its return
 * value and through HeightRequest, WidthRequest and ControlSize, adding the horizontal safe-area
 * margins only to the returned width.
 */
using System;
using System.Threading.Tasks;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.SubViews.StickyHeader;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using VelbeVik.Base;
using VelbeVik.Services.Utilities;

namespace VelbeVik.Controls.StickyHeader
{
    public class SubSectionStickyHeaderControl : TileButton2
    {
        private bool _selected;
        private bool _tapEnabled = true;
        private Size _titleLabelSize = Size.Zero;
        private bool _isCompactSize;
        public StickyHeaderViewModelBase.Section Section { get; set; }

        public SubSectionStickyHeaderControl()
        {
            TitleLabel.FontStyle = FontStyleProvider.FSStandard;
            TitleLabel.HorizontalTextAlignment = TextAlignment.Start;
            TitleLabel.Ellipsis = Controls.Other.EllipsisMode.SingleLineEllipsis;

            TitleLabel.BackgroundColor = Color.Transparent;

            Command = new DelegateCommand(() =>
            {
                if (_tapEnabled)
                {
                    // The flag blocks a nested tap while ClickEvent handlers are still running; it
                    // is reset once they return.
                    _tapEnabled = false;
                    ClickEvent?.Invoke(this, EventArgs.Empty);
                    _tapEnabled = true;
                }
            },
                () => !Selected);
        }

        /// <summary>
        /// Shrinks the title to 90% and back, 60 ms each, skipping either step if a ScaleTo
        /// animation is already running.
        /// </summary>
        public async Task LayoutClick()
        {
            try
            {
                if (!TitleLabel.AnimationIsRunning("ScaleTo"))
                    await TitleLabel.ScaleTo(0.9, 60, Easing.CubicInOut);
                if (!TitleLabel.AnimationIsRunning("ScaleTo"))
                    await TitleLabel.ScaleTo(1, 60, Easing.CubicInOut);
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Hides the inherited Guid member with a settable one.
        /// </summary>
        public new Guid Guid { get; set; }

        public bool Selected
        {
            get => _selected;
            set
            {
                _selected = value;
                if (_selected)
                {
                    // Selecting clears the safe-area inset; deselecting leaves the current inset
                    // unchanged.
                    SafeArea = SafeArea.Empty;
                }

                Invalidate();
            }
        }

        public double ControlHeight
        {
            // Setting a height lays the control out again at its current position and width; there
            // is no getter.
            set => Layout(new Rectangle(X, Y, Width, value));
        }

        public double LineHeight
        {
            get
            {
                // Returns 0 until the title label has a parent.
                if (TitleLabel.Parent == null)
                    return 0;
                return TitleLabel.GetFontHeight();
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            Size result;

            double space = AppConstants.StandardSpace;
            // The title size is recomputed only while it is still zero or after
            // AppConstants.IsCompact changes; a text change alone reuses the cached size.
            if (_titleLabelSize == Size.Zero || _isCompactSize != AppConstants.IsCompact)
            {
                _isCompactSize = AppConstants.IsCompact;
                if (!string.IsNullOrEmpty(TitleLabel.Text))
                {
                    // Width constraints measure the title in the width minus padding on both
                    // sides, with unlimited height.
                    if (measureConstraint == MeasureConstraint.Width || measureConstraint == MeasureConstraint.WidthUpTo)
                    {
                        _titleLabelSize = TitleLabel.MeasureText(width - 2 * space, double.PositiveInfinity);
                    }
                    else if (measureConstraint == MeasureConstraint.Height || measureConstraint == MeasureConstraint.HeightUpTo)
                    {
                        // Height constraints measure with unlimited width and ButtonSize height,
                        // then replace the width with the text width plus padding.
                        _titleLabelSize = TitleLabel.MeasureText(double.PositiveInfinity, AppConstants.ButtonSize);
                        width = _titleLabelSize.Width + 2 * space;
                    }
                    else
                    {
                        _titleLabelSize = TitleLabel.MeasureText(width - 2 * space, AppConstants.ButtonSize);
                    }

                    // The UpTo constraints add the padding into the cached size itself, along the
                    // constrained axis or both.
                    if (measureConstraint == MeasureConstraint.WidthUpTo)
                    {
                        _titleLabelSize.Width += 2 * space;
                    }
                    else if (measureConstraint == MeasureConstraint.HeightUpTo)
                    {
                        _titleLabelSize.Height += 2 * space;
                    }
                    else if (measureConstraint == MeasureConstraint.WidthAndHeightUpTo)
                    {
                        _titleLabelSize.Width += 2 * space;
                        _titleLabelSize.Height += 2 * space;
                    }
                }
            }

            if (height < double.PositiveInfinity)
            {
                if (!string.IsNullOrEmpty(TitleLabel.Text))
                {
                    // The title is centered vertically within the given height.
                    var yPos = height / 2 - _titleLabelSize.Height / 2;
                    if (shouldLayout)
                    {
                        // The title gets its measured width when it fits; otherwise it gets the
                        // width less the start padding and the left safe-area inset.
                        var realWidth = width > _titleLabelSize.Width ? _titleLabelSize.Width : width - space - SafeArea.Left;
                        TitleLabel.Layout(GetBounds(SafeArea.Left + space, yPos, realWidth, _titleLabelSize.Height + space / 2));
                    }
                }

                // E.g. a 100-wide title with StandardSpace 8 gives width 116, rounded, at the
                // given height.
                result = new Size(Math.Round(_titleLabelSize.Width + 2 * space), height);
            }
            else
            {
                var resultHeight = _titleLabelSize.Height + 2 * space;
                if (resultHeight < AppConstants.ButtonSize)
                    resultHeight = AppConstants.ButtonSize;
                result = new Size(Math.Round(_titleLabelSize.Width + 2 * space), resultHeight);

                if (!string.IsNullOrEmpty(TitleLabel.Text))
                {
                    //layout label
                    var yPos = height / 2 - _titleLabelSize.Height / 2;
                    if (shouldLayout)
                    {
                        var realWidth = width > _titleLabelSize.Width ? _titleLabelSize.Width : width - space - SafeArea.Left;
                        TitleLabel.Layout(GetBounds(SafeArea.Left + space, yPos, realWidth, _titleLabelSize.Height + space / 2));
                    }
                }
            }

            // The requests are truncated to whole numbers, while the result keeps its rounded
            // width and full height.
            HeightRequest = (int) result.Height;
            WidthRequest = (int) result.Width;

            ControlSize = result;
            // ControlSize excludes the horizontal safe-area margins; only the returned width
            // includes them.
            result.Width += SafeArea.HorizontalMargins;
            return result;
        }

        public Size ControlSize { get; private set; }

        public event EventHandler ClickEvent;

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            var canvas = e.Surface.Canvas;
            SKRectI imageInfoRect = e.Info.Rect;

            // Picks one of four background colors: selected or not, each with a hover variant.
            canvas.Clear(_selected
                ? IsHovered ? Colors.ButtonSelectedHoverBackgroundColor().ToSKColor() : Colors.ButtonSelectedBackgroundColor().ToSKColor()
                : IsHovered ? Colors.SimpleHoverColor().ToSKColor() : Colors.StickyHeaderSubsectionBackgroundColor().ToSKColor());
            
            //right line
            float penWidth2 = ScaleDimension(0.5);
            // Border lines are inset by the scaled half-unit so they stay inside the surface on
            // the right and bottom edges.
            canvas.DrawLine(new SKPoint(imageInfoRect.Width - penWidth2, 0), new SKPoint(imageInfoRect.Width - penWidth2, imageInfoRect.Bottom), SkiaSharpHelper.ToPaint(Colors.BorderColor().ToSKColor()));

            //bottom line
            canvas.DrawLine(new SKPoint(0, imageInfoRect.Height - penWidth2), new SKPoint(imageInfoRect.Width, imageInfoRect.Height - penWidth2), SkiaSharpHelper.ToPaint(Colors.BorderColor().ToSKColor()));
        }
    }
}
