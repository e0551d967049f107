/*
 * Draws an icon-only tile button on a SkiaSharp surface. The background color, visibility, icon
 * and flag properties each call Invalidate only when the value actually changes, so the next paint
 * runs Draw. Draw fills the background, tints it for press or hover, and then hands the icon its
 * enabled, hover, offline and updated flags to render.
 */
using Xamarin.Forms;
using SkiaSharp.Views.Forms;
using SkiaSharp;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities.Layout;
using VelbeVik.Services.Utilities;

namespace VelbeVik.Controls.BasicControls
{
	public class IconButton : TileButton2
	{
		/// <summary>
		/// Assigning the current color again is ignored, so it causes no repaint.
		/// </summary>
		public Color BackgroundColor
		{
			get { return base.BackgroundColor; }
			set
            {
                if(value != base.BackgroundColor)
                {
                    base.BackgroundColor = value;
                    Invalidate();
                }
            } 
		}

		public Color BackgroundDisabledColor { get; set; }

        public new bool IsVisible
        {
            get { return base.IsVisible; }
            set
            {
                if (value != base.IsVisible)
                {
                    base.IsVisible = value;
                    Invalidate();
                }
            }
        }

		private bool _isIconEnabled = true;
		private bool _isOfflineAvailable;
		private bool _isUpdated;
		private ImageProxy _icon;

		public IconButton()
		{
			ClearAllViews();
		}

		/// <summary>
		/// Icon for button.
		/// </summary>
		public new ImageProxy Icon
		{
			get { return _icon; }
			set
			{
				if (value != _icon)
				{
					_icon = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Defines if icon will paint by transparent.
		/// </summary>
		public bool IconEnabled
		{
			get { return _isIconEnabled; }
			set
			{
				bool oldValue = _isIconEnabled;
				_isIconEnabled = value;
				if (oldValue != _isIconEnabled)
					Invalidate();
			}
		}

		/// <summary>
		/// Defines if functionality is available without internet connection.
		/// </summary>
		public bool IsAvailableOffline
		{
			get { return _isOfflineAvailable; }
			set
			{
				bool oldValue = _isOfflineAvailable;
				_isOfflineAvailable = value;
				if (oldValue != _isOfflineAvailable)
					Invalidate();
			}
		}

		/// <summary>
		/// Shows if icon is updated.
		/// </summary>
		public bool IsUpdated
		{
			get { return _isUpdated; }
			set
			{
				bool oldValue = _isUpdated;
				_isUpdated = value;
				if (oldValue != _isUpdated)
					Invalidate();
			}
		}

		public override void Draw(object sender, SKPaintSurfaceEventArgs e)
		{
			SKCanvas canvas = e.Surface.Canvas;
			canvas.Clear(BackgroundColor.ToSKColor());

			// With NoHoverBackground the tint step is skipped entirely; otherwise pressed wins
			// over hovered, both need IsCommandEnabled, and the fallback is transparent.
			if (Kind != TileButtonStyle.NoHoverBackground)
			{
				if (IsCommandEnabled && IsPressed)
					canvas.Clear(Colors.SimplePressedColor().ToSKColor());
				else
					canvas.Clear(IsCommandEnabled && IsHovered ? Colors.SimpleHoverColor().ToSKColor() : Color.Transparent.ToSKColor());
			}
			// The surface has already been cleared by this point, so a hidden button ends up blank
			// rather than keeping a previously painted icon.
			if(!IsVisible)
				return;
			// With no drawable area the icon is not drawn.
			if(Width <= 0 || Height <= 0)
				return;
			// Hover is passed even when not enabled, unlike the background tint which requires
			// IsCommandEnabled.
			Icon?.DrawIcon(canvas, IconEnabled, null, IsHovered, IsAvailableOffline, IsUpdated);
		}

		/// <summary>
		/// Takes exactly the size offered, without measuring the icon.
		/// </summary>
		protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
		{
			return new Size(width, height);
		}
	}
}
