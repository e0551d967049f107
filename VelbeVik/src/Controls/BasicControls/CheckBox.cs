/*
 * Draws a square check box with a filled check mark when Selected, and places the title label
 * beside the box. A click toggles Selected only while enabled; the setter raises SelectionChanged
 * and invalidates the control, and Draw then repaints from the current state. The box fill follows
 * the enabled, pressed and hovered state. In right-to-left mode the box and check are mirrored
 * against the right edge. Layout reserves the box size plus a margin before the label and centers
 * a shorter label vertically against the box.
 */
using System;
using Xamarin.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;

namespace VelbeVik.Controls.BasicControls
{
    public class CheckBox : TileButton2
    {
        /// <summary>
        /// Set once from AppConstants.CheckBoxSize. It serves as the unscaled layout size and is
        /// passed through ScaleDimension when drawing.
        /// </summary>
        readonly int _checkBoxSize;
		double _margin;

        public CheckBox()
        {
            _checkBoxSize = AppConstants.CheckBoxSize;
            Clicked += OnClicked;
        }

        public double Size
        {
            get { return _checkBoxSize; }
        }

        /// <summary>
        /// The toggle goes through the Selected setter so the event and the redraw happen in one
        /// place.
        /// </summary>
        void OnClicked(object sender, EventArgs eventArgs)
        {
            if (IsEnabled)
            {
                Selected = !_selected;
            }
        }

		private bool _selected;

		public bool Selected
		{
			get
			{
				return _selected;
			}
			set
			{
				// Assigning the current value does nothing, so setting true twice raises
				// SelectionChanged only once.
				if (_selected == value)
					return;
				_selected = value;
				SelectionChanged?.Invoke(this, _selected);
				Invalidate();
			}
		}

		public event EventHandler<bool> SelectionChanged;

		/// <summary>
		/// While disabled, the base hover handling is skipped entirely.
		/// </summary>
		protected override void OnHoverChanged(bool isHover)
		{
			if (!IsEnabled)
			     return;

			base.OnHoverChanged(isHover);
		}

        /// <summary>
        /// The check-mark coordinates are in units of a 26-wide box and are rescaled by the actual
        /// size. For example, size 52 gives normalize 2, so ScaleDim(10) is 1 + ScaleDimension(20).
        /// The trailing +1 shifts every point by one pixel.
        /// </summary>
        private float ScaleDim(int dim)
        {
            var normalize = _checkBoxSize/26.0f;
            return 1.0f + ScaleDimension(dim*normalize);
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            if (!IsVisible)
                return;

		    e.Surface.Canvas.Clear();

		    var borderPaint = Colors.BorderColor().ToSKColor().ToPaint(SKPaintStyle.Stroke, 1);

		    // When disabled the fill is always the hover color. When enabled, pressed wins over
		    // hovered, which wins over the plain background.
		    var checkedColor = (IsEnabled)
		        ? (IsPressed
		            ? Colors.SimplePressedColor().ToSKColor()
		            : (IsHovered ? Colors.SimpleHoverColor().ToSKColor() : BackgroundColor.ToSKColor()))
		        : Colors.SimpleHoverColor().ToSKColor();

		    // draw background
		    var background = new SKPath();
            // The square is anchored to the right edge. The -1/+1 offsets keep its edges one pixel
            // inside the scaled box on both sides.
            if (IsRightToLeft)
            {
                background.MoveTo(e.Info.Rect.Right - 1, e.Info.Rect.Top);
                background.LineTo(e.Info.Rect.Right - ScaleDimension(_checkBoxSize) + 1, e.Info.Rect.Top);
                background.LineTo(e.Info.Rect.Right - ScaleDimension(_checkBoxSize) + 1, e.Info.Rect.Top + ScaleDimension(_checkBoxSize) - 1);
                background.LineTo(e.Info.Rect.Right - 1, e.Info.Rect.Top + ScaleDimension(_checkBoxSize) - 1);
            }
            else
            {
                background.MoveTo(e.Info.Rect.Left, e.Info.Rect.Top);
                background.LineTo(e.Info.Rect.Left + ScaleDimension(_checkBoxSize) - 1, e.Info.Rect.Top);
                background.LineTo(e.Info.Rect.Left + ScaleDimension(_checkBoxSize) - 1, e.Info.Rect.Top + ScaleDimension(_checkBoxSize) - 1);
                background.LineTo(e.Info.Rect.Left, e.Info.Rect.Top + ScaleDimension(_checkBoxSize) - 1);
            }
            background.Close();

		    e.Surface.Canvas.DrawPath(background, new SKPaint {Style = SKPaintStyle.Fill, Color = checkedColor});

            // draw 'check'
            if (Selected)
            {
                var path = new SKPath();

                // Each x mirrors the left-to-right shape as Right minus the same offset, for
                // example 22 becomes Right - ScaleDim(2 + 12 + 8).
                if (IsRightToLeft)
                {
                    path.MoveTo(e.Info.Rect.Right - ScaleDim(2), ScaleDim(8));
                    path.LineTo(e.Info.Rect.Right - ScaleDim(2 + 12), ScaleDim(12 + 8));
                    path.LineTo(e.Info.Rect.Right - ScaleDim(2 + 12 + 8), ScaleDim(12));
                    path.LineTo(e.Info.Rect.Right - ScaleDim(2 + 12 + 5), ScaleDim(9));
                    path.LineTo(e.Info.Rect.Right - ScaleDim(2 + 12), ScaleDim(14));
                    path.LineTo(e.Info.Rect.Right - ScaleDim(5), ScaleDim(5));
                }
                else
                {
                    path.MoveTo(ScaleDim(22), ScaleDim(8));
                    path.LineTo(ScaleDim(10), ScaleDim(20));
                    path.LineTo(ScaleDim(2), ScaleDim(12));
                    path.LineTo(ScaleDim(5), ScaleDim(9));
                    path.LineTo(ScaleDim(10), ScaleDim(14));
                    path.LineTo(ScaleDim(19), ScaleDim(5));
                }

                path.Close();

                // The mark is red, a darker red on hover, and the border color when disabled.
                var textColor = (IsEnabled)
                    ? (IsHovered ? Colors.RedHoverDark.ToSKColor() : Colors.Red.ToSKColor())
                    : Colors.BorderColor().ToSKColor();

                e.Surface.Canvas.DrawPath(path, new SKPaint { Style = SKPaintStyle.Fill, Color = textColor });
            }

            // The border is stroked last so it sits on top of both the fill and the check.
            e.Surface.Canvas.DrawPath(background, borderPaint);
        }

        protected override  Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
			// With no title text, the control measures as just the bare square.
			if (string.IsNullOrEmpty(TitleLabel.Text))
				return new Size(_checkBoxSize, _checkBoxSize);

			// Calculate my height
			_margin = AppConstants.StandardSpace;
			// The label may only use the width left after the box and the margin.
			var labelSize = TitleLabel.MeasureText(width - _margin - _checkBoxSize, height);
			var desiredSize = new Size(labelSize.Width + _margin + _checkBoxSize, Math.Max(_checkBoxSize, labelSize.Height));
			double trY = 0;

            // For example, a box of 24 and a label 16 high give trY = 4, centering the label on
            // the box.
            if (_checkBoxSize > labelSize.Height)
                trY = (_checkBoxSize - labelSize.Height) / 2.0;

            // The label always starts at x = box size + margin, and this runs even when
            // shouldLayout is false.
            TitleLabel.Layout(GetBounds(_checkBoxSize + _margin, trY, labelSize.Width, labelSize.Height));

            return desiredSize;
        }
    }
}
