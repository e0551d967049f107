/*
 * Builds the top section of a sub-product detail screen from a bound SubProductDetailViewModel: a
 * title bar, an image, an optional comments box and, unless the product is in sales, a set of
 * header buttons. When a view model is bound, the header adds its buttons, fills the title bar
 * and, unless price is hidden, subscribes to the price events and starts the price request. The
 * price handlers return to the main thread to update the title bar, and may add the store button
 * later, once a price and seller count exist. OnGoodLayout places the title bar, arranges the
 * buttons in a column on small screens or in a row otherwise, and puts image and comments below
 * them, returning the total height.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Language;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using Sentry;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using System.ComponentModel;
using VelbeVik.Controls.Buttons;
namespace VelbeVik.SubViews.Products.SubProduct
{
	public class SubProductDetailHeader : TileButton2
	{
		private readonly SubProductDetailTitleBar _header;
		private ProductHeaderButton _eShopButton;
		private ProductHeaderButton _eFinderButton;
		private ProductHeaderButton _showMoreButton;
		/// <summary>
		/// Show-more button size from the latest layout pass, used to place it and, on small
		/// screens, to advance the vertical position.
		/// </summary>
		private Size _showMoreButtonSize;
		private readonly Image _image;
		private SubProductDetailComments _commentsBox;
		/// <summary>
		/// Set from the view model at binding, and set to true again when the store button is added
		/// after the price loads; layout measures _eShopButton only while this is true.
		/// </summary>
		private bool _isGoToStoreButtonVisible;
		/// <summary>
		/// False when the view model reports IsInSales; then no header buttons are created, and
		/// layout and the visibility handler skip them.
		/// </summary>
		private bool _showButtons;

		/// <summary>
		/// Lets the show-more button run ShowMoreContextMenuAction, which hands the button itself
		/// to the view model.
		/// </summary>
		private DelegateCommand ShowContextMenuDelegateCommand { get; }

		public SubProductDetailHeader()
		{
			ClearAllViews();
			_header = new SubProductDetailTitleBar();
			Children.Add(_header);
			_image = new Image
			{
				Aspect = Aspect.AspectFit
			};
			Children.Add(_image);
			ShowContextMenuDelegateCommand = new DelegateCommand(ShowMoreContextMenuAction);
		}

		public string ProductTitle
		{
			get => _header.Text;
			set => _header.Text = value;
		}

		private bool HasImage { get; set; }

		private bool HasComments { get; set; }

		/// <summary>
		/// Each new view model binding adds its buttons to Children in this order: store
		/// (optional), locator, show more.
		/// </summary>
		protected override void OnBindingContextChanged()
		{

			if (!(BindingContext is SubProductDetailViewModel context))
			{
				return;
			}
			_isGoToStoreButtonVisible = context.IsGoToStoreButtonVisible;
			_showButtons = !context.IsInSales;
			if (_showButtons)
			{
				// The store button is created here only if it is already visible; otherwise
				// GettingPriceEnded may add it once the price arrives.
				if (_isGoToStoreButtonVisible)
				{
					_eShopButton = new ProductHeaderButton
					{
						Command = context.GoToStoreCommand,
						TranslationKey = "PISView_MiraklStore",
						IconSource = SvgImageProvider.LojaStoreCartButtonIconSource,
					};
					Children.Add(_eShopButton);
				}

				// The locator button starts hidden; ContextOnEFinderVisibilityChanged shows or
				// hides it.
				_eFinderButton = new ProductHeaderButton
				{
					TranslationKey = "EFinder_ProductHeaderButton".Localize(),
					IconSource = SvgImageProvider.UILocation,
					Command = context.GoToEFinderCommand,
					IsVisible = false
				};
				Children.Add(_eFinderButton);
				_showMoreButton = new ProductHeaderButton
				{
					Command = ShowContextMenuDelegateCommand,
					TranslationKey = "Show_More",
					IconSource = SvgImageProvider.ShowMoreContextMenuIcon
				};
				Children.Add(_showMoreButton);
			}

			_header.Subtitle = context.SubProductId;
			_header.Description = context.LoginDescription;
			_header.BindingContext = context;
			HasImage = context.HasImage;
			_image.Source = context.Image;
			HasComments = context.HasComments;
			if (HasComments)
			{
				AddCommentsBox();
			}

			if (!context.HidePrice)
			{
				context.GettingPriceEnded -= GettingPriceEnded;
				context.GettingPriceEnded += GettingPriceEnded;
				context.GettingPriceTimeOut -= GettingPriceTimeOut;
				context.GettingPriceTimeOut += GettingPriceTimeOut;
				// Starts the price request; its outcome arrives through GettingPriceEnded or
				// GettingPriceTimeOut.
				context.GetSubProductPriceCommand.Execute(null);
			}

			// Unsubscribing before subscribing keeps a repeated binding from adding a second handler.
			context.EFinderVisibilityChanged -= ContextOnEFinderVisibilityChanged;
			context.EFinderVisibilityChanged += ContextOnEFinderVisibilityChanged;
			// The children may have changed, so the layout is invalidated and redone.
			InvalidateLayout();
			MakeDirty();
		}

		private void ShowMoreContextMenuAction()
		{
			if (!(BindingContext is SubProductDetailViewModel context))
			{
				return;
			}
			// The show-more button is passed as the command parameter, so the view model receives
			// the view the menu belongs to.
			context.ShowMoreContextMenuCommand.Execute(_showMoreButton);
		}

		private void ContextOnEFinderVisibilityChanged(object sender, bool e)
		{
			// Without buttons, _eFinderButton was never created, so the event is ignored.
			if (!_showButtons)
			{
				return;
			}
			Device.InvokeOnMainThreadAsync(() => _eFinderButton.IsVisible = e);
		}

		/// <summary>
		/// Stops the title bar's indicator, which shows the timeout text and refresh button; the
		/// null Price is ignored by the title bar's setter.
		/// </summary>
		private void GettingPriceTimeOut(object sender, EventArgs e)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				_header.IndicatorActive = false;
				if (!(BindingContext is SubProductDetailViewModel context))
				{
					return;
				}
				_header.Price = null;
			});
		}
		private void GettingPriceEnded(object sender, EventArgs e)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				_header.IndicatorActive = false;
				if (!(BindingContext is SubProductDetailViewModel context))
				{
					return;
				}

				// A finished request with no price shows the localized no-price text instead of a
				// value.
				if (context.Price == null)
				{
					_header.Price = "PisPrice_NoPrice".Localize();
				}
				else
				{
					// When price is loaded, Seller count is also there. So load this eShop button with sellers count
					_header.Price = context.Price;
					// Adds the store button only if none exists yet, it is now visible and the
					// product is not in sales; the seller count is passed to the title bar only in
					// this branch.
					if (_eShopButton == null && context.IsGoToStoreButtonVisible && !context.IsInSales)
					{
						_isGoToStoreButtonVisible = true;
						_header.SellersCount = context.SellersCount;

						_eShopButton = new ProductHeaderButton() { Command = context.GoToStoreCommand, TranslationKey = "PISView_MiraklStore", IconSource = SvgImageProvider.LojaStoreCartButtonIconSource };
						Children.Add(_eShopButton);
						MakeDirty();
						ForceLayout();
					}

				}
			});
		}


		protected override void OnSizeAllocated(double width, double height)
		{
			// Any size change closes an open context menu, since it was opened from the show-more
			// button, whose position may now change.
			if((BindingContext as SubProductDetailViewModel) is { IsShowMoreContextMenuVisible: true } context)
			{
				context.IsShowMoreContextMenuVisible = false;
			}
			base.OnSizeAllocated(width, height);
		}
		
		protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
			MeasureConstraint measureConstraint)
		{
			var standardSpace = AppConstants.StandardSpace;
			var margin = AppConstants.ContentMargin;
			var topPadding = margin;
			var safeArealLeft = SafeArea.Left;
			var safeArealRight = SafeArea.Right;
			// The title bar takes two thirds of the width minus a margin; for example, width 900
			// and margin 16 give 584, leaving 900 - 584 - 32 = 284 for each button's measurement.
			var headerWidth = Math.Round(width * 2d / 3d - margin);
			var imageSize = HasImage ? CalcImageSize(width) : Size.Zero;
			var showMoreAndGoToStoreButtonsWidth = width - headerWidth - 2 * margin;
			var commentsSize = HasComments
				? _commentsBox.Measure(headerWidth - 2 * margin, double.PositiveInfinity).Request
				: Size.Zero;

			var offsetBetweenTemplates = 3 * standardSpace;
			var headerSize = _header.Measure(headerWidth, height).Request;

			if (shouldLayout)
			{
				_header.Layout(GetBounds(safeArealLeft, topPadding, headerSize.Width, headerSize.Height));
			}

			// Buttons start level with the title bar's title rather than at its top.
			topPadding += _header.TitlePosition;

			if (_showButtons)
			{
				_showMoreButtonSize = _showMoreButton.GoodMeasure(showMoreAndGoToStoreButtonsWidth,
					height, MeasureConstraint.WidthAndHeightUpTo);
				var rightSpace = width - safeArealLeft - safeArealRight - margin;

				// Small screens stack the buttons right-aligned, top to bottom: locator, store,
				// show more.
				if (AppConstants.IsSmallScreen)
				{
					if (_eFinderButton != null)
					{
						var result = _eFinderButton.GoodMeasure(showMoreAndGoToStoreButtonsWidth, height,
							MeasureConstraint.WidthAndHeightUpTo);

						if (shouldLayout)
						{
							_eFinderButton.Layout(GetBounds(rightSpace - result.Width, topPadding, result.Width,
								result.Height));
						}

						topPadding += result.Height + AppConstants.StandardSpace;
					}

					if (_isGoToStoreButtonVisible)
					{
						Size result = _eShopButton.GoodMeasure(showMoreAndGoToStoreButtonsWidth, height,
							MeasureConstraint.WidthAndHeightUpTo);
						// The store button's x is the show-more button's current X, which this
						// branch sets only afterwards, so it is the position from the previous
						// layout.
						_eShopButton.Layout(GetBounds(_showMoreButton.X, topPadding, result.Width,
							result.Height));
						topPadding += standardSpace + _showMoreButtonSize.Height;
					}

					_showMoreButton.Layout(GetBounds(rightSpace - _showMoreButtonSize.Width, topPadding,
						_showMoreButtonSize.Width,
						_showMoreButtonSize.Height));
				}
				else
				{
					// Stays zero when the store button is hidden, so the locator button then sits
					// just left of show more.
					var goToStoreButtonSize = Size.Zero;
					_showMoreButton.Layout(GetBounds(rightSpace - _showMoreButtonSize.Width, topPadding,
						_showMoreButtonSize.Width, _showMoreButtonSize.Height));
					if (_isGoToStoreButtonVisible)
					{
						goToStoreButtonSize = _eShopButton.GoodMeasure(showMoreAndGoToStoreButtonsWidth, height,
							MeasureConstraint.WidthAndHeightUpTo);
						_eShopButton.Layout(GetBounds(
							_showMoreButton.X - goToStoreButtonSize.Width - standardSpace,
							topPadding, goToStoreButtonSize.Width, goToStoreButtonSize.Height));
					}

					if (_eFinderButton != null)
					{
						var result = _eFinderButton.GoodMeasure(showMoreAndGoToStoreButtonsWidth, height,
							MeasureConstraint.WidthAndHeightUpTo);
						if (shouldLayout)
						{
							_eFinderButton.Layout(GetBounds(
								_showMoreButton.X - goToStoreButtonSize.Width - result.Width - 2 * standardSpace,
								topPadding, result.Width, result.Height));
						}
					}
				}
			}

			// The button column does not add to the height; content below starts after the title
			// bar plus two margins.
			topPadding = headerSize.Height + 2 * margin;


			//adding header height + layout between templates
			if (Device.RuntimePlatform != "UWP")
				topPadding += AppConstants.IsSmallScreen ? 3 * offsetBetweenTemplates : offsetBetweenTemplates;

			// Small screens stack the image and then the full-width comments.
			if (AppConstants.IsSmallScreen)
			{
				_image.Layout(GetBounds(margin, topPadding, imageSize.Width, imageSize.Height));
				topPadding += imageSize.Height;
				if (HasComments)
				{
					_commentsBox.Layout(GetBounds(margin, topPadding, width - 2 * margin, commentsSize.Height));
				}

				topPadding += commentsSize.Height;
			}
			else
			{
				// Wide screens put the comments on the left under the title bar and the image on
				// the right, advancing by the taller of the two.
				if (HasComments)
				{
					_commentsBox.Layout(GetBounds(margin, headerSize.Height + margin, commentsSize.Width,
						commentsSize.Height));
				}

				var imageItemArea = width - imageSize.Width - 3 * standardSpace;
				_image.Layout(GetBounds(imageItemArea, topPadding, imageSize.Width, imageSize.Height));
				topPadding += Math.Max(commentsSize.Height,imageSize.Height);
			}

			topPadding += AppConstants.IsSmallScreen ? 3 * margin : 2 * margin;

			return new Size(width, topPadding);
		}

		/// <summary>
		/// Returns a square: width over 700 gives a third (800 → 266.7), over 400 gives half (500 →
		/// 250), otherwise the full width (400 → 400).
		/// </summary>
		private Size CalcImageSize(double width)
		{
			var imageSide = width;
			if (width > 700)
			{
				imageSide = width / 3;
			}
			else if (width > 400)
			{
				imageSide = width / 2;
			}

			return new Size(imageSide, imageSide);
		}

		/// <summary>
		/// Creates the comments box that layout measures whenever HasComments is true.
		/// </summary>
		private void AddCommentsBox()
		{
			_commentsBox = new SubProductDetailComments();
			Children.Add(_commentsBox);
		}
	}
}
