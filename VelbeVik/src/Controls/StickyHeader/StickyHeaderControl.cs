/*
 * Draws a single section tile with SkiaSharp and raises ShowSubSections when tapped. StickyHeader
 * forwards that event as SectionClicked. The title sits centred in a 40-unit strip along the
 * bottom with the icon above it. The background reflects the selected and hovered states. The
 * title is measured once and fixes ControlSize.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using static Xamarin.Forms.AnimationExtensions;
using static Xamarin.Forms.ViewExtensions;

namespace VelbeVik.Controls.StickyHeader {
    public class StickyHeaderControl : TileButton2
    {
        private readonly int _minimumHeight;
        private readonly int _minimumWidth;
        private bool _isSelected;
        private Size _titleLabelSize;

        public StickyHeaderControl()
        {
            _minimumHeight = 40;
            _minimumWidth = 80;
            _titleLabelSize = Size.Zero;
            TitleLabel!.TextColor = Colors.BaseTextColor();
            TitleLabel.Ellipsis = EllipsisMode.SingleLineEllipsis;

            TitleLabel.FontStyle = FontStyleProvider.FSStandard;
            TitleLabel.VerticalTextAlignment = TextAlignment.Start;
            // Disables the tile while ShowSubSections runs, so a handler cannot start a second
            // invocation, then re-enables it.
            Command = new DelegateCommand(() =>
            {
                if (!IsEnabled) return;
                IsEnabled = false;
                ShowSubSections?.Invoke(this, EventArgs.Empty);
                IsEnabled = true;
            });
        }

        /// <summary>
        /// Shrinks the title to 0.9 and back over 60 ms each, skipping any step while a ScaleTo is
        /// already running. Animation errors are swallowed.
        /// </summary>
        public async Task LayoutClick()
        {
            try
            {
                if (!TitleLabel!.AnimationIsRunning("ScaleTo"))
                    await TitleLabel.ScaleTo(0.9, 60, Easing.CubicInOut);
                if (!TitleLabel.AnimationIsRunning("ScaleTo"))
                    await TitleLabel.ScaleTo(1, 60, Easing.CubicInOut);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Hides the base property so a redraw is requested only on an actual change; assignments
        /// made through a base-typed reference bypass it.
        /// </summary>
        public new bool IsEnabled
        {
            get { return base.IsEnabled; }
            set
            {
                if (base.IsEnabled != value)
                {
                    base.IsEnabled = value;
                    Invalidate();
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                TitleLabel.TextColor = _isSelected ? Colors.WhiteTextColor() : Colors.BaseTextColor();
                Invalidate();
            }
        }

        public double MinimumHeight { get; set; }
        public Guid Guid { get; set; }
        public event EventHandler ShowSubSections;

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            var canvas = e.Surface.Canvas;
            var rect = e.Info.Rect;
            // Selected and hovered gives red hover, selected alone red selected, hovered alone the
            // simple hover colour, otherwise the plain background.
            canvas.Clear(IsSelected
                ? IsHovered ? Colors.RedHoverButtonColor().ToSKColor() : Colors.RedSelectedButtonColor().ToSKColor()
                : IsHovered
                    ? Colors.SimpleHoverColor().ToSKColor()
                    : Colors.BackgroundColor().ToSKColor());
            // The icon is centred horizontally inside the safe area, with its bottom at the top of
            // the 40-unit title strip.
            if (rect.Width > 0 && rect.Height > 0) 
                Icon?.DrawIcon(e.Surface.Canvas, IsSelected, new SKPoint((float)(SafeArea.Left + (Width - SafeArea.HorizontalMargins - Icon.ImageSize.Width) / 2),
                    (float)(Height - _minimumHeight - Icon.ImageSize.Height)));

            var xBorder = EmptyTileButton.ScaleDimension(0.5);
            canvas.DrawLine(new SKPoint(rect.Width - xBorder, 0), new SKPoint(rect.Width - xBorder, rect.Bottom), Colors.BorderColor().ToSKColor().ToPaint());

            var yBorder = EmptyTileButton.ScaleDimension(0.5);
            canvas.DrawLine(new SKPoint(0, rect.Height - yBorder), new SKPoint(rect.Width, rect.Height - yBorder), Colors.BorderColor().ToSKColor().ToPaint());
        }

        /// <summary>
        /// Changes only the title colour; _isSelected is left as it is, so Draw still picks the
        /// background from IsSelected.
        /// </summary>
        public void LayoutSelected(bool selected)
        {
            TitleLabel!.TextColor = selected ? Colors.WhiteTextColor() : Colors.BaseTextColor();
            MakeDirty();
            Invalidate();
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var space = AppConstants.StandardSpace;
            // Measured only while the cached size is zero. ControlSize is the title width plus
            // twice the standard space, but at least 80, by the title height.
            if (_titleLabelSize == Size.Zero)
            {
                _titleLabelSize = TitleLabel.MeasureText(double.PositiveInfinity, double.PositiveInfinity);
                ControlSize = new Size(_titleLabelSize.Width + 2 * space > _minimumWidth ? _titleLabelSize.Width + 2 * space : _minimumWidth, _titleLabelSize.Height) ;
            }

            var titleWidth = _titleLabelSize.Width > width - 2 * space - SafeArea.HorizontalMargins ? width - 2 * space - SafeArea.HorizontalMargins : _titleLabelSize.Width ;
            // The title is clamped to the width inside the spacing and margins, and centred
            // vertically in the bottom strip. Example: height 100, title height 20 gives y = (40 -
            // 20) / 2 + 60 = 70.
            TitleLabel.Layout(GetBounds(SafeArea.Left + ((width - SafeArea.HorizontalMargins - titleWidth) / 2), (_minimumHeight - _titleLabelSize.Height) / 2 + height - _minimumHeight, titleWidth, _titleLabelSize.Height));
            return new Size(width, height);
        }

        public Size ControlSize { get; private set; }

        private void RaiseShowSubSections()
        {
            if (!IsEnabled) return;
            IsEnabled = false;
            ShowSubSections?.Invoke(this, EventArgs.Empty);
            IsEnabled = true;
        }
    }
}
