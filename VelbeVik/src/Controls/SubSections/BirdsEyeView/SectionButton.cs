/*
 * Draws one category tile of the grid: a filled background, an optional icon, a title placed at
 * the bottom edge, border lines, and an optional drop shadow along the bottom. BirdsEyeLayout sets
 * the border and shadow flags on every layout pass and toggles IsSelected when the details panel
 * opens or closes. Each of those setters only triggers a repaint when its value actually changes.
 * OnGoodLayout needs a finite width and height and always returns exactly the size it is given.
 */
using VelbeVik.Controls.ControlsBase;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;

namespace VelbeVik.Controls.SubSections.BirdsEyeView
{
    public class SectionButton : Controls.BasicControls.TileButton2
    {
        private ImageProxy _icon;

        private bool _isSelected;
        private Rectangle? _titleLabelRect;
        private bool _hasLeftBorder;
        private bool _hasUpperBorder;
        private bool _hasShadow;

        public SectionButton()
        {
            TitleLabel.FontStyle = FontStyleProvider.FSStandard;
            BackgroundColor = Colors.BackgroundColor();
        }

        public ImageProxy Icon
        {
            get { return _icon; }
            set
            {
                // Assigns the icon when none is set yet or the new value differs, then repaints.
                if (_icon == null || _icon != value)
                {
                    _icon = value;
                    MakeDirty();
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    // Selection changes the title colour as well as the fill drawn in Draw.
                    TitleLabel.TextColor = _isSelected ? Colors.SelectedBaseTextColor() : Colors.BaseTextColor();
                    Invalidate();
                    MakeDirty();
                }
            }
        }


        public bool HasUpperBorder
        {
            get { return _hasUpperBorder; }
            set
            {
                if (value != _hasUpperBorder)
                {
                    _hasUpperBorder = value;
                    Invalidate();
                    MakeDirty();
                }
            }
        }

        public bool HasLeftBorder
        {
            get { return _hasLeftBorder; }
            set
            {
                if (value != _hasLeftBorder)
                {
                    _hasLeftBorder = value;
                    MakeDirty();
                }
            }
        }

        public bool HasShadow
        {
            get { return _hasShadow; }
            set
            {
                if (value != _hasShadow)
                {
                    _hasShadow = value;
                    Invalidate();
                    MakeDirty();
                }
            }
        }

        /// <summary>
        /// The title is measured inside a StandardSpace inset on both sides and placed flush with
        /// the bottom inset: with a height of 150, a StandardSpace of 10 and text 20 high, it spans
        /// y 120 to 140.
        /// </summary>
        protected override Xamarin.Forms.Size OnGoodLayout(double width, double height, bool performLayout,
            MeasureConstraint measureConstraint)
        {
            // Throws instead of measuring against an unbounded size, since the tile always takes
            // the full width and height offered to it.
            if (double.IsPositiveInfinity(width) || double.IsPositiveInfinity(height))
            {
                throw new System.Exception("Infinity in SectionButton");
            }

            if (!string.IsNullOrEmpty(TitleLabel.Text))
            {
                var size = TitleLabel.MeasureText(width - 2 * AppConstants.StandardSpace, double.PositiveInfinity);
                _titleLabelRect = GetBounds(AppConstants.StandardSpace,
                    height - AppConstants.StandardSpace - size.Height, width - 2 * AppConstants.StandardSpace,
                    size.Height);
                TitleLabel.Layout(_titleLabelRect.Value);
            }
            else
            {
                // With no title, the stored rectangle is cleared and the label is not laid out.
                _titleLabelRect = null;
            }
            return new Xamarin.Forms.Size(width, height);
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            var rect = e.Info.Rect;
            var canvas = e.Surface.Canvas;

            // Nothing is painted on an empty surface.
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }

            // Bottom edge of the filled area: 1 pixel above the surface bottom, plus the scaled
            // shadow height when a shadow is shown, leaving room for the gradient band.
            float bottom = e.Info.Rect.Bottom - (1 + (_hasShadow ? ScaleDimension(AppConstants.ShadowSize) : 0));

            canvas.Clear();
            // Fill colour: red, or red hover, when selected; otherwise the hover colour or the
            // background.
            canvas.DrawRect(new SKRect(rect.Left, rect.Top, rect.Right, bottom),
                _isSelected
                    ? IsHovered
                        ? Colors.RedHoverButtonColor().ToSKColor().ToPaint()
                        : Colors.Red.ToSKColor().ToPaint()
                    : IsHovered
                        ? Colors.SimpleHoverColor().ToSKColor().ToPaint()
                        : BackgroundColor.ToSKColor().ToPaint());

            _icon?.DrawIcon(canvas, _isSelected);

            // Every tile draws its own right and bottom lines. Left and top lines are drawn only
            // when flagged, so neighbouring tiles do not double a shared edge.
            canvas.DrawLine(new SKPoint(rect.Right - 1, 0), new SKPoint(rect.Right - 1, bottom),
                Colors.BorderColor().ToSKColor().ToPaint());

            if (_hasShadow)
            {
                var shadow = ScaleDimension(AppConstants.ShadowSize);

                // A vertical gradient from the drop shadow colour to transparent, across the
                // scaled shadow band at the bottom.
                var shader = new SKPaint
                {
                    Shader = SKShader.CreateLinearGradient(new SKPoint(0, e.Info.Rect.Bottom - shadow),
                        new SKPoint(0, e.Info.Rect.Bottom),
                        new[] {Colors.DropShadowStartColor(), SKColors.Transparent}, null, SKShaderTileMode.Clamp),
                    IsAntialias = true
                };

                canvas.DrawLine(new SKPoint(0, bottom), new SKPoint(rect.Right, bottom),
                    Colors.BorderColor().ToSKColor().ToPaint());
                canvas.DrawRect(
                    new SKRect(e.Info.Rect.Left, e.Info.Rect.Bottom - shadow, e.Info.Rect.Right, e.Info.Rect.Bottom),
                    shader);
            }
            else
            {
                canvas.DrawLine(new SKPoint(0, bottom), new SKPoint(rect.Right, bottom),
                    Colors.BorderColor().ToSKColor().ToPaint());
            }

            if (_hasLeftBorder)
            {
                canvas.DrawLine(new SKPoint(0, bottom), new SKPoint(0, 0), Colors.BorderColor().ToSKColor().ToPaint());
            }

            if (_hasUpperBorder)
            {
                canvas.DrawLine(new SKPoint(0, 0), new SKPoint(rect.Right, 0),
                    Colors.BorderColor().ToSKColor().ToPaint());
            }
        }
    }
}
