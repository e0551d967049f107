/*
 * Shows a business image filling the whole tile, with a half-transparent red overlay and a title
 * view stacked on top. A BusinessModel binding context supplies the image and its focal point, the
 * title, the subtitle, the overlay switch and the alignment. On small or compact screens, layout
 * always shows a bottom band with the title only. Otherwise, when the overlay is not hidden, its
 * placement follows the alignment and only Entire shows the title with its subtitle. With the
 * overlay hidden, the overlay is collapsed. The requested size is returned unchanged.
 */
using Xamarin.Forms;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.SubViews.Business;
using VelbeVik.Utilities.Layout;

namespace VelbeVik.Controls.Business
{
	public class ImageWithOverlay : TileButtonBase2
	{
		private readonly AbsoluteLayout _overlayView;
		private readonly FocalImageButton _image;
		private readonly BusinessTitleView _businessTitleView;
		private bool _drawOverlay;
		private ImageOverlayAlignment _imageOverlayAlignment;

		public ImageWithOverlay()
		{
			_image = new FocalImageButton
			{
				ScalingMode = ScalingModeKind.Fill
			};

			_overlayView = new AbsoluteLayout
			{
				BackgroundColor = Color.Red,
				Opacity = 0.5
			};
			_businessTitleView = new BusinessTitleView();

			Children.Add(_overlayView);
			Children.Add(_image);
			Children.Add(_businessTitleView);

			// Children were added as overlay, image, title; raising the overlay and then the title
			// leaves the order image, overlay, title from bottom to top.
			RaiseChild(_overlayView);
			RaiseChild(_businessTitleView);
		}

		/// <summary>
		/// Reports the tile as not drawable; all visuals come from the child views.
		/// </summary>
		protected override bool IsDrawable
		{
			get { return false; }
		}

		protected override void OnBindingContextChanged()
		{
			// Any context that is not a BusinessModel is ignored, and the previously bound values
			// stay in place.
			var model = BindingContext as BusinessModel;
			if (model != null)
			{
				_image.FocalPoint = AppConstants.GetFocalPoint(model.Image);
				_image.ImagePath = model.Image;
			    _drawOverlay = !model.HideOverlay;
                _imageOverlayAlignment = model.ImageOverlayAlignment;
				_businessTitleView.Title = model.Title;
				_businessTitleView.SubtitleText = model.Subtitle;
			}
		}

		protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
			MeasureConstraint measureConstraint)
		{
			// set image to match parent
			_image.Layout(GetBounds(0, 0, width, height));

			// This branch ignores _drawOverlay, so the band appears on small or compact screens
			// even when the model hides the overlay.
			if (AppConstants.IsSmallScreen || AppConstants.IsCompact)
			{
				if (!_overlayView.IsVisible) _overlayView.IsVisible = true;

				// For example, a screen height of 800 gives a band of 160 in portrait and 100 in
				// landscape.
				double overlayHeight = AppConstants.ScreenHeight / 5;
				if (!AppConstants.IsPortrait)
				{
					overlayHeight = AppConstants.ScreenHeight / 8;
				}

				if (shouldLayout)
				{
					// layout overlay on the bottom
					_overlayView.Layout(GetBounds(0, height - overlayHeight, width, overlayHeight));
				}

				_businessTitleView.DrawSubtitle = false;

				double maxSize = AppConstants.ScreenHeight / 2.5 - AppConstants.ContentMargin;

				// Only show title
				var businessTitleSize = _businessTitleView.GoodMeasure(width - SafeArea.HorizontalMargins - AppConstants.StandardSpace * 2.0f, maxSize, MeasureConstraint.Width);
				double titleX = AppConstants.StandardSpace * 2.0f + SafeArea.Left;
				// Reads the overlay's current Bounds. When shouldLayout is false, those bounds
				// come from the previous layout pass.
				double titleY = _overlayView.Bounds.Y + ((!AppConstants.IsPortrait) ? 2 : AppConstants.ContentMargin / 2);
				var titleRect = GetBounds(titleX, titleY, businessTitleSize.Width, businessTitleSize.Height);

				if (!_businessTitleView.IsVisible) _businessTitleView.IsVisible = true;

				if (shouldLayout)
				{
					_businessTitleView.Layout(titleRect);
				}
			}
			else if (_drawOverlay)
			{
				if (!_overlayView.IsVisible) _overlayView.IsVisible = true;

				var showSubtitle = false;

				// Bottom uses a third of the screen height. Left and Right use width / 2.5, for
				// example 400 for a width of 1000. Entire copies the image bounds.
				switch (_imageOverlayAlignment)
				{
					case ImageOverlayAlignment.Bottom:
						_overlayView.Layout(GetBounds(_image.Bounds.Left, height - AppConstants.ScreenHeight / 3,
							_image.Width, AppConstants.ScreenHeight / 3));
						break;
					case ImageOverlayAlignment.Left:
						_overlayView.Layout(GetBounds(_image.Bounds.Left, 0, width / 2.5, height));
						break;
					case ImageOverlayAlignment.Right:
						_overlayView.Layout(GetBounds(_image.Bounds.Right - (width / 2.5), 0, width / 2.5, height));
						break;
					case ImageOverlayAlignment.Entire:
						showSubtitle = true;
						_overlayView.Layout(GetBounds(_image.Bounds.X, _image.Bounds.Y, _image.Bounds.Width, _image.Bounds.Height));
						break;
				}

				if (showSubtitle)
				{
					if (!_businessTitleView.IsVisible) _businessTitleView.IsVisible = true;
					_businessTitleView.DrawSubtitle = true;
					_businessTitleView.Layout(GetBounds(AppConstants.ContentMargin, AppConstants.ContentMargin, width - AppConstants.ContentMargin, height));
				}
				else
				{
					if (_businessTitleView.IsVisible) _businessTitleView.IsVisible = false;
					// A hidden title is also collapsed to an empty rectangle.
					_businessTitleView.Layout(GetBounds(0, 0, 0, 0));
				}
			}
			else
			{
				// Only the overlay is hidden here; the title view keeps whatever visibility and
				// bounds it last had.
				_overlayView.IsVisible = false;
				_overlayView.Layout(GetBounds(0, 0, 0, 0));
			}

			return new Size(width, height);
		}
	}
}
