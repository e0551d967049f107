/*
 * Title bar for a sub-product detail screen that, below the base title area, stacks a description,
 * a price row, a locator notice or loading placeholder, and a seller text. The price controls
 * exist only after a binding with price shown, and three setters drive them: IndicatorActive
 * switches between the loading state and the timed-out state with a refresh button, Price shows a
 * loaded value, and SellersCount builds the seller text. The view model's locator visibility event
 * removes the loading placeholder and shows or hides the notice label. OnGoodLayout chooses one of
 * three price layouts from those states and hides unused price controls by laying them out as
 * zero-size rectangles at (-1, -1).
 */
using System;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.InitialLoad.Views;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
using VelbeVik.Controls.Buttons;
using static VelbeVik.SubViews.InitialLoad.Views.LoadingContentView;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using System.Collections.Generic;
using Xamarin.Essentials;
using System.ComponentModel;
using Autofac;
using static VelbeVik.Utilities.Extensions;
using VelbeVik.Pages;
using Device = Xamarin.Forms.Device;

namespace VelbeVik.SubViews.Products.SubProduct
{
    public class SubProductDetailTitleBar : ProductTitleBar
    {
        /// <summary>
        /// Side length of the activity indicator, and the minimum price row height while loading.
        /// </summary>
        private const int IndicatorSize = 30;
        private readonly ExtendedLabel _descriptionLabel;
        private readonly ExtendedLabel _sellersText;
        /// <summary>
        /// These price controls stay null until a binding with HidePrice false, so IndicatorActive,
        /// Price and the price layout need that binding first.
        /// </summary>
        private ActivityIndicator _activityIndicator;
        private ExtendedLabel _priceDescriptionLabel;
        private bool _isPriceVisible;
        private bool _isMirakleStoreAvailable;
        private ExtendedLabelWithHyperlink _noEFinderLabel;
        private ExtendedLabel _priceLabel;
        private IconButton _refreshPriceButton;
        /// <summary>
        /// Placeholder shown where the locator notice goes until the first visibility event removes
        /// it.
        /// </summary>
        private readonly LoadingContentLayout _loadingContentLayout;
        /// <summary>
        /// Set by the first locator visibility event; layout then places the notice label instead
        /// of the placeholder.
        /// </summary>
        private bool _isEFinderInitialized;

        private int _sellersCount;

        public SubProductDetailTitleBar() : base(false)
        {
            _descriptionLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                TextColor = Colors.BaseTextColor(),
                HorizontalTextAlignment = TextAlignment.Start
            };
            Children.Add(_descriptionLabel);

            _sellersText = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSPrice,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = EllipsisMode.MultiLineClip
            };
            Children.Add(_sellersText);

            _loadingContentLayout = new LoadingContentLayout();
            Children.Add(_loadingContentLayout);
        }

        /// <summary>
        /// Reads the indicator's visibility, which the Price setter also clears, so this is false
        /// once a price is shown.
        /// </summary>
        public bool IndicatorActive
        {
            get => _activityIndicator.IsVisible;
            set
            {
                // Setting false always shows the timeout text and refresh button; a later
                // non-empty Price replaces them, the order the header's GettingPriceEnded uses.
                if (value)
                {
                    _refreshPriceButton.IsVisible = false;
                    _priceDescriptionLabel.Text = "PisPrice_LoadingPrice".Localize();
                }
                else
                {
                    _refreshPriceButton.IsVisible = true;
                    _priceDescriptionLabel.Text = "PisPrice_TimeOutPrice".Localize();
                }
                _activityIndicator.IsVisible = value;
                _activityIndicator.IsRunning = value;
                MakeDirty();
                // The price row switches between layouts, so it is laid out again immediately.
                ForceLayout();
            }
        }

        public string Description
        {
            get => _descriptionLabel.Text;
            set
            {
                _descriptionLabel.Text = value;
                MakeDirty();
            }
        }

        public string Price
        {
            get => _priceLabel.Text;
            set
            {
                // Null or empty values change nothing, so the timeout or loading state stays on
                // screen.
                if (!string.IsNullOrEmpty(value))
                {
                    _refreshPriceButton.IsVisible = false;
                    _activityIndicator.IsVisible = false;
                    _priceLabel.Text = value;
                    _priceDescriptionLabel.Text = "SubProduct_Price".Localize();
                    _priceDescriptionLabel.FontStyle = FontStyleProvider.FSPriceBold;
                    MakeDirty();
                }
            }
        }

        /// <summary>
        /// Zero sellers shows only the check text; otherwise the count sits between localized
        /// parts, e.g. 3 gives "&lt;sold&gt; 3 &lt;more sellers&gt; &lt;check&gt;".
        /// </summary>
        public int SellersCount
        {
            get => _sellersCount;
            set
            {
                _sellersCount = value;
                _sellersText.Text = _sellersCount == 0
                    ? "SubProduct_CheckEMart".Localize()
                    : $"{"SubProduct_ProductIsSold".Localize()} {_sellersCount} {"SubProduct_MoreSellers".Localize()} {"SubProduct_CheckEMart".Localize()}";

                MakeDirty();            
            }
        }

        protected override void OnBindingContextChanged()
        {
            if(BindingContext is not SubProductDetailViewModel context)
            {
                return;

            }

            _isMirakleStoreAvailable = context.IsMirakleStoreAvailable;
            _isPriceVisible = !context.HidePrice;
            // The indicator starts running with the loading text, matching the price request the
            // header starts on the same binding.
            if (_isPriceVisible)
            {
                _priceDescriptionLabel = new ExtendedLabel
                {
                    FontStyle = FontStyleProvider.FSPrice,
                    TextColor = Colors.BaseTextColor(),
                    Text = "PisPrice_LoadingPrice".Localize()
                };
                Children.Add(_priceDescriptionLabel);

                _priceLabel = new ExtendedLabel
                {
                    FontStyle = FontStyleProvider.FSPriceBold,
                    TextColor = Colors.BaseTextColor(),
                    Ellipsis = EllipsisMode.MultiLineClip
                };
                Children.Add(_priceLabel);

                _activityIndicator = new ActivityIndicator
                {
                    Color = Colors.Red,
                    IsRunning = true
                };
                Children.Add(_activityIndicator);

                _refreshPriceButton = new IconButton
                {
                    Icon = SvgImageProvider.RefreshImageSource,
                    IsVisible = false,
                    Command = context.RefreshDelegateCommand
                };
                // Along with running the refresh command, a click switches the row back to the
                // loading state on the main thread.
                _refreshPriceButton.Clicked += (sender, args) => Device.BeginInvokeOnMainThread(() => IndicatorActive = true);
                Children.Add(_refreshPriceButton);
            }

            context.EFinderVisibilityChanged -= ContextOnEFinderVisibilityChanged;
            context.EFinderVisibilityChanged += ContextOnEFinderVisibilityChanged;
            // The notice label is created only if the locator is not visible at binding; a later
            // event can only show or hide an existing label.
            if (context.IsEFinderVisible == false)
            {
                _noEFinderLabel = new ExtendedLabelWithHyperlink
                {
                    Text = "EFinder_NoEFinderUrlLabel".Localize(),
                    FontStyle = FontStyleProvider.FSStandardBold
                };

                Children.Add(_noEFinderLabel);
            }
        }

        private void ContextOnEFinderVisibilityChanged(object sender, bool e)
        {
            Device.InvokeOnMainThreadAsync((() =>
            {
                _isEFinderInitialized = true;
                Children.Remove(_loadingContentLayout);

                if (_noEFinderLabel != null)
                {
                   // The notice is visible exactly when the locator is not.
                   _noEFinderLabel.IsVisible = !e;
                }
            }));
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            // The base title area is laid out first; its height is where this content starts.
            var layout = base.OnGoodLayout(width, height, shouldLayout, measureConstraint);
            var margin = Margin();
            var standardSpace = AppConstants.StandardSpace;
            var topPadding = layout.Height + standardSpace;
            var descriptionSize = _descriptionLabel.MeasureText(width - margin * 2, double.PositiveInfinity);

            _descriptionLabel.Layout(GetBounds(margin, topPadding, descriptionSize.Width,
                    descriptionSize.Height));

            topPadding += descriptionSize.Height + standardSpace;
            if (_isPriceVisible)
            {
                var priceDescriptionSize = _priceDescriptionLabel.MeasureText(width, height);
                // Loading: the text and spinner share a row at least IndicatorSize tall, each
                // centered; e.g. label height 20 gives row 30, text offset 5, spinner offset 0.
                if (IndicatorActive)
                {
                    var descriptionHeight = Math.Max(_priceDescriptionLabel.Height, IndicatorSize);
                    if (shouldLayout)
                    {
                        _priceDescriptionLabel.Layout(GetBounds(margin,
                            topPadding + (descriptionHeight - priceDescriptionSize.Height) / 2,
                            priceDescriptionSize.Width,
                            priceDescriptionSize.Height));
                        _activityIndicator.Layout(GetBounds(
                            priceDescriptionSize.Width + margin + standardSpace,
                        topPadding + (descriptionHeight - IndicatorSize) / 2, IndicatorSize, IndicatorSize));
                        // Unused controls are moved out of view with a zero-size rectangle.
                        _refreshPriceButton.Layout(GetBounds(-1,-1,0,0));
                     
                        _priceLabel.Layout(GetBounds(-1,-1,0,0));
                    }

                    topPadding += descriptionHeight + standardSpace;
                }
                else if (string.IsNullOrEmpty(Price))
                {
                    var buttonHeight = _refreshPriceButton.Icon.ImageSize.Height;
                    var discriptionHeigt = Math.Max(_priceDescriptionLabel.Height, buttonHeight);
                    if (shouldLayout)
                    {
                        _priceDescriptionLabel.Layout(GetBounds(margin,
                            topPadding + (discriptionHeigt - priceDescriptionSize.Height) / 2,
                            priceDescriptionSize.Width, priceDescriptionSize.Height));
                          _refreshPriceButton.Layout(GetBounds(priceDescriptionSize.Width + margin + standardSpace,
                            topPadding + (discriptionHeigt - buttonHeight) / 2,
                            _refreshPriceButton.Icon.ImageSize.Width, buttonHeight));
                        _activityIndicator.Layout(GetBounds(-1,-1,0,0));
                        _priceLabel.Layout(GetBounds(-1,-1,0,0));
                    }

                    topPadding += discriptionHeigt + standardSpace;
                }
                else
                {
                    if (shouldLayout)
                    {
                        _priceDescriptionLabel.Layout(GetBounds(margin, topPadding, priceDescriptionSize.Width,
                            priceDescriptionSize.Height));
                        _activityIndicator.Layout(GetBounds(-1, -1, 0, 0));
                        _refreshPriceButton.Layout(GetBounds(-1,-1,0,0));
                    }
                    var priceOffset = priceDescriptionSize.Width + margin + standardSpace;
                    if (priceDescriptionSize.Width > width - (priceDescriptionSize.Width + margin + standardSpace))
                    {
                        topPadding += priceDescriptionSize.Height;
                        priceOffset = margin;
                    }


                    var priceSize = _priceLabel.MeasureText(width - priceOffset, height);

                    if (shouldLayout)
                    {
                        _priceLabel.Layout(GetBounds(priceOffset, topPadding, priceSize.Width, priceSize.Height));
                    }

                    topPadding += priceSize.Height + standardSpace;
                }
            }

            // _noEFinderLabel is only created when the locator was unavailable at binding, so
            // it is measured and laid out only when it exists.
            var noEfinderInfoSize = _noEFinderLabel?.MeasureText(width, height) ?? Size.Zero;
            // Notice or placeholder appear only when the store is unavailable; the placeholder
            // takes the notice's measured size, zero if no notice exists.
            if (_isMirakleStoreAvailable == false)
            {
                if (shouldLayout)
                {
                    if (_isEFinderInitialized)
                    {
                        _noEFinderLabel?.Layout(GetBounds(
                            AppConstants.ContentMargin + SafeArea.Left,
                            topPadding,
                        noEfinderInfoSize.Width,
                        noEfinderInfoSize.Height));
                    }
                    else
                    {
                        _loadingContentLayout?.Layout(new Rectangle(
                            AppConstants.ContentMargin + SafeArea.Left,
                            topPadding,
                            noEfinderInfoSize.Width,
                            noEfinderInfoSize.Height));
                    }
                }

                topPadding += noEfinderInfoSize.Height + AppConstants.StandardSpace;
            }


            var sellerInfoSize = _sellersText.MeasureText(width - margin * 2, height);
            if (shouldLayout)
            {
                _sellersText.Layout(GetBounds(margin, topPadding, sellerInfoSize.Width, sellerInfoSize.Height));
            }
            // The advance uses the label's current Height rather than the size just measured.
            topPadding += _sellersText.Height + standardSpace;

            // The base class's top spacing is added at the bottom of the total height.
            topPadding += TopSpacing();
            return new Size(width, topPadding);
        }
    }
}
