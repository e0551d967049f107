/*
 * Builds the sub-product filter panel: a collapsible pair of lists for attributes and their
 * values, a search row, a results header, and a paged sub-product list with an empty-state
 * placeholder. SubProductFilterViewModel events swap item sources on the main thread, and
 * scrolling near the end of the loaded items asks the view model for more. OnGoodLayout stacks the
 * children vertically, drops the results area when the expanded lists leave too little room, and
 * stores the frames that Draw outlines on the Skia canvas.
 */
namespace VelbeVik.SubViews.Products.SubProduct
{
    using System;
    using System.Linq;
    using VelbeVik.Controls;
    using VelbeVik.Controls.BasicControls;
    using VelbeVik.Controls.Buttons;
    using VelbeVik.Controls.ControlsBase;
    using VelbeVik.Services.Language;
    using VelbeVik.Services.Utilities;
    using VelbeVik.SubViews.Portfolios;
    using VelbeVik.Utilities;
    using VelbeVik.Utilities.Image;
    using VelbeVik.Utilities.Layout;
    using SkiaSharp;
    using SkiaSharp.Views.Forms;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    public class SubProductFilterAttribsSection : TileButtonBase2
    {
        private readonly ExtendedLabel _filterLabel;
        private readonly TileButton2 _clearButton;
        private readonly ListView _attribList;
        private readonly ListView _attribValuesList;
        private readonly ListView _subProductList;
        private readonly SubProductListHeader _header;
        private readonly PortfolioEmptyPlaceholder _placeholder;
        private readonly SubProductFilterSearcherSection _searcherSection;

        /// <summary>
        /// Toggles the advanced attribute filter; its text follows IsAttributesFilterVisible, and
        /// it is shown only when the view model has attribute items.
        /// </summary>
        private readonly GoToButton _showAdvanced;

        /// <summary>
        /// Index of the last loaded sub-product; zero means there is nothing to page from, which
        /// turns incremental loading off.
        /// </summary>
        private int _subProductLastIndex;
        /// <summary>
        /// False while a reload or a load-more request is in flight, so ItemAppearing cannot fire a
        /// second request.
        /// </summary>
        private bool _enableSubProductListLoading;

        private bool _isAttributesFilterVisible;

        private SKRect _productsFrame;
        private SKRect _attribsFrame;

        /// <summary>
        /// Fraction of the last loaded index that an appearing item must exceed to request the next
        /// page.
        /// </summary>
        private const double ReloadThreshold = 0.85;

        public SubProductFilterAttribsSection()
        {
            _showAdvanced = new GoToButton
            {
                Command = new DelegateCommand(ToggleAttributesFilterVisibility),
                Icon = SvgImageProvider.ExpandDownIconRed
            };
            Children.Add(_showAdvanced);

            // This runs before the lists exist and only gives the toggle button its initial text;
            // the hidden state itself is applied by HideAttributesFilter at the end of the
            // constructor.
            IsAttributesFilterVisible = false;
            _filterLabel = new ExtendedLabel
            {
                Text = "SubProductFilterSubtitle".Localize(),
                FontStyle = FontStyleProvider.FSStandardBoldSingleLine
            };
            Children.Add(_filterLabel);

            _clearButton = new TileButton2
            {
                Kind = TileButton2.TileButtonStyle.WireFrame,
                WrapText = true,
                Text = "SubProductFilter_ClearFilterButton".Localize()
            };
            Children.Add(_clearButton);

            _attribList = new PositionListView()
            {
                ItemTemplate = new DataTemplate(typeof(SubProductAttribCell)),
                SeparatorVisibility = SeparatorVisibility.None,
                SeparatorColor = Color.Transparent,
                BackgroundColor = Colors.ControlsBackgroundColor(),
                HasUnevenRows = true,
            };
            Children.Add(_attribList);

            _attribValuesList = new PositionListView()
            {
                ItemTemplate = new DataTemplate(typeof(SubProductAttribValueCell)),
                SeparatorVisibility = SeparatorVisibility.None,
                SeparatorColor = Color.Transparent,
                BackgroundColor = Colors.ControlsBackgroundColor(),
                HasUnevenRows = true,
            };
            Children.Add(_attribValuesList);

            _searcherSection = new SubProductFilterSearcherSection();
            Children.Add(_searcherSection);

            _header = new SubProductListHeader
            {
                BackgroundColor = Colors.ControlsBackgroundColor()
            };
            Children.Add(_header);

            // Only this list recycles cells and listens for ItemAppearing, which drives paging.
            _subProductList = new PositionListView(ListViewCachingStrategy.RecycleElement)
            {
                ItemTemplate = new DataTemplate(typeof(SubProductListCell)),
                SeparatorVisibility = SeparatorVisibility.None,
                SeparatorColor = Color.Transparent,
                BackgroundColor = Colors.ControlsBackgroundColor(),
                HasUnevenRows = true,
            };
            _subProductList.ItemAppearing += OnSubProductItemAppearing;
            Children.Add(_subProductList);

            _placeholder = new PortfolioEmptyPlaceholder
            {
                IsVisible = false,
                Text = "ProductFilter_NoSubProducts2".Localize()
            };
            Children.Add(_placeholder);

            HideAttributesFilter();
        }

        protected override bool IsDrawable => true;
        private DelegateCommand LoadMoreSubProductsCommand { get; set; }

        private bool _drawProductFrame;

        /// <summary>
        /// Setting this only updates the toggle text; callers must also show or hide the lists.
        /// </summary>
        private bool IsAttributesFilterVisible
        {
            get => _isAttributesFilterVisible;
            set
            {
                _isAttributesFilterVisible = value;
                _showAdvanced.Text = _isAttributesFilterVisible ? "SubProductFilter_HideAdvanced".Localize() : "SubProductFilter_ShowAdvanced".Localize();
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var ctx = BindingContext as SubProductFilterViewModel;
            if (ctx == null)
            {
                return;
            }

            _clearButton.Command = ctx.ClearFilterCommand;

            // Each handler below applies its changes inside Device.BeginInvokeOnMainThread, so the
            // lists are touched on the UI thread whatever thread raises the event.
            ctx.AttributesChanged += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(()=>
                {
                    _attribList.ItemsSource = ctx.AttribItems;
                    // With no attributes there is nothing to filter, so the toggle button is
                    // hidden.
                    _showAdvanced.IsVisible = ctx.AttribItems.Any();
                });
            };

            ctx.AttribValuesChanged += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(()=>
                {
                    _attribValuesList.ItemsSource = ctx.AttribValueItems;
                });
            };
            ctx.SubProductsChanged += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Paging stays off during the swap, so items appearing in the fresh list
                    // cannot trigger load-more before the last index is reset.
                    _enableSubProductListLoading = false;
                    _subProductList.BeginRefresh();

                    // Clearing the source first makes the list rebind even when the view model
                    // returns the same collection instance.
                    _subProductList.ItemsSource = null;
                    _subProductList.ItemsSource = ctx.SubProductItems;
                    _placeholder.IsVisible = ctx.NoProducts;
                    _header.IsVisible = !ctx.NoProducts;

                    // An empty result yields 0, which keeps paging disabled in
                    // OnSubProductItemAppearing.
                    _subProductLastIndex = ctx.SubProductItems.LastOrDefault()?.Index ?? 0;

                    _subProductList.EndRefresh();
                    _enableSubProductListLoading = true;
                });
            };

            LoadMoreSubProductsCommand = ctx.LoadMoreSubProductsCommand;

            // Load-more progress comes back through these events; the finished load reports the
            // new last index as its argument.
            ctx.SubProductsLoadStarted += (s, e) => { _enableSubProductListLoading = false; };
            ctx.SubProductsLoadEnded += (s, e) => { _subProductLastIndex = e; _enableSubProductListLoading = true; };
        }

        /// <summary>
        /// Requests the next page once an item past ReloadThreshold of the loaded range appears,
        /// then blocks further requests until SubProductsLoadEnded or SubProductsChanged turns
        /// loading back on.
        /// </summary>
        private void OnSubProductItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (!(e.Item is SubProductListItem item))
            {
                return;
            }

            if (!_enableSubProductListLoading || _subProductLastIndex == 0)
            {
                return;
            }

            // For example, with the last index at 100, appearing item 86 triggers a load, while
            // item 85 does not, since 85 is not greater than 85.
            if (item.Index > _subProductLastIndex * ReloadThreshold)
            {
                _enableSubProductListLoading = false;
                LoadMoreSubProductsCommand?.Execute(null);
            }
        }

        private void ToggleAttributesFilterVisibility()
        {
            var currentVisibility = IsAttributesFilterVisible;
            IsAttributesFilterVisible = !IsAttributesFilterVisible;
            // Branches on the value before the flip: a visible filter gets hidden and a hidden one
            // shown.
            if (currentVisibility)
            {
                HideAttributesFilter();
            }
            else
            {
                ShowAttributesFilter();
            }
        }

        private void ShowAttributesFilter()
        {
            _showAdvanced.Icon = SvgImageProvider.ExpandUpIconRed;
            _filterLabel.IsVisible = true;
            _clearButton.IsVisible = true;
            _attribList.IsVisible = true;
            _attribValuesList.IsVisible = true;
            // Both calls follow the visibility changes so OnGoodLayout reruns and re-splits the
            // height between the filter lists and the results.
            MakeDirty();
            ForceLayout();
        }

        private void HideAttributesFilter()
        {
            _showAdvanced.Icon = SvgImageProvider.ExpandDownIconRed;
            _filterLabel.IsVisible = false;
            _clearButton.IsVisible = false;
            _attribList.IsVisible = false;
            _attribValuesList.IsVisible = false;
            MakeDirty();
            ForceLayout();
        }

        /// <summary>
        /// Lays out top to bottom while tracking y: the toggle button, then, when expanded, the
        /// label and clear-button row and the two lists, then the searcher, header, sub-product
        /// list and placeholder. Returns early when the lists take the whole height.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            var margin = AppConstants.ContentMargin + SafeArea.Left;
            double space = AppConstants.StandardSpace;

            var y = space;

            var x = margin;
            var w = width - margin * 2;
            // Half of the content width minus half a unit, floored: w = 300 gives pw = 149, and w
            // = 301 gives 150.
            var pw = Math.Floor(w / 2 - 0.5);

            if (_showAdvanced.IsVisible)
            {
                var advancedSize = _showAdvanced.Measure(w, double.PositiveInfinity).Request;
                _showAdvanced.Layout(GetBounds(x, y, advancedSize.Width, advancedSize.Height));
                y += advancedSize.Height + space;
            }

            var searcherSize = _searcherSection.Measure(w, double.PositiveInfinity).Request;
            
            var headerSize = _header.Measure(width, double.PositiveInfinity).Request;

            if (IsAttributesFilterVisible)
            {
                // The lists get two fifths of the available height, for example 240 of 600.
                var attrHeight = height / 5 * 2;

                // The label and the clear button share one row, each capped at half of the inner
                // width minus spacing.
                var halfWidthAttributes = Math.Floor((width - 2 * space - 2 * margin) / 2);
                var filterLabelSize = _filterLabel.MeasureText(halfWidthAttributes, double.PositiveInfinity);
                var filterLabelCalcWidth = Math.Min(filterLabelSize.Width, halfWidthAttributes);

                var clearSize = _clearButton.GoodMeasure(halfWidthAttributes, double.PositiveInfinity, MeasureConstraint.WidthUpTo);
                var clearCalcWidth = Math.Min(clearSize.Width, halfWidthAttributes);
                var labelHeight = Math.Max(filterLabelSize.Height, clearSize.Height);

                // Both the label and the clear button are vertically centred within the taller of
                // their two heights.
                _filterLabel.Layout(GetBounds(x, y + (labelHeight - filterLabelSize.Height) / 2, filterLabelCalcWidth, filterLabelSize.Height));

                x = width - margin - clearCalcWidth;
                _clearButton.Layout(GetBounds(x, y + (labelHeight - clearSize.Height) / 2, clearCalcWidth, clearSize.Height));

                y += clearSize.Height;
                y += space;

                // Height left below the lists after spacing, searcher and header: with height 600,
                // y 100, lists 240, space 8, searcher 40 and header 30, this is 600 - 100 - 240 -
                // 16 - 40 - 16 - 30 = 158.
                var additionalSearcherHeight = height - y - attrHeight - 2 * space - searcherSize.Height - 2 * space - headerSize.Height;
                // If that leftover does not exceed one header height, the lists stretch down to
                // the bottom margin instead and the results area is dropped below.
                if (!(additionalSearcherHeight > headerSize.Height))
                {
                    attrHeight = height - y - margin;
                }

                _attribList.Layout(GetBounds(Math.Round(margin), Math.Round(y), Math.Round(pw), Math.Round(attrHeight)));
                // The values list starts two units right of the attribute list and is one unit
                // narrower, leaving room for the divider drawn in DrawAttributesFrame.
                _attribValuesList.Layout(GetBounds(Math.Round(margin + pw + 2), Math.Round(y), Math.Round(pw - 1), Math.Round(attrHeight)));

                // The frame encloses both lists, spanning from margin to margin + 2 * pw + 2 and
                // reaching one unit below their bottom.
                _attribsFrame = new SKRect((float)margin, (float)y, (float)(margin + 2 * pw + 2), (float)(y + attrHeight + 1));
                y += attrHeight;

                // When the results are collapsed, the searcher, header and list are hidden, the
                // products frame is not drawn, and the returned height stops at the lists plus
                // margin.
                if (!(additionalSearcherHeight > headerSize.Height))
                {
                    UpdateResultsSectionVisibility(false);
                    Invalidate();
                    return new Size(width, y + margin);
                }

                y += 2 * space;
            }

            UpdateResultsSectionVisibility(true);
            _searcherSection.Layout(GetBounds(margin, y, w, searcherSize.Height));
            y += searcherSize.Height + 2 * space;

            // Top of the products frame, taken before the header so the outline includes it.
            var ph = y;

            // The header and the list run edge to edge at x = 0; only the header is given
            // SafeArea.
            _header.Layout(GetBounds(0, y, width, headerSize.Height), SafeArea);
            y += headerSize.Height;

            _subProductList.Layout(GetBounds(0, y, width, height - y));

            // Because y here equals ph plus the header height, the bottom works out to ph + height
            // - y + headerHeight = height, so the frame reaches the section's bottom edge.
            _productsFrame = new SKRect(0, (float)ph, (float)width - 1, (float)(ph + height - y + headerSize.Height));

            var placeholderHeight = height - y;
            var placeholderSize = _placeholder.Measure(w - 1, placeholderHeight).Request;
            // The placeholder is anchored to the bottom of the section at its measured height.
            _placeholder.Layout(GetBounds(0, height - placeholderSize.Height, width, placeholderSize.Height));

            // Since placeholderHeight is height - y, the returned height is never less than height
            // + 2.
            y += Math.Max(placeholderHeight, placeholderSize.Height) + 2;

            Invalidate();
            return new Size(width, y);
        }

        private void UpdateResultsSectionVisibility(bool visible)
        {
            _searcherSection.IsVisible = visible;
            _header.IsVisible = visible;
            _subProductList.IsVisible = visible;
            _drawProductFrame = visible;
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            // The whole canvas is cleared on each pass, so both frames are redrawn from the stored
            // rectangles.
            e.Surface.Canvas.Clear();

            if (IsAttributesFilterVisible)
            {
                DrawAttributesFrame(e.Surface.Canvas);
            }

            DrawProductsFrame(e.Surface.Canvas);
        }

        private void DrawAttributesFrame(SKCanvas canvas)
        {
            var pen = Colors.BorderColor().ToSKColor().ToPaint(SKPaintStyle.Stroke, 1);
            var right = Math.Round(_attribList.Width + _attribList.X);
            DrawRect(canvas, _attribsFrame, pen);
            // The divider runs from just above the frame top to its bottom, one unit right of the
            // attribute list's rounded right edge.
            canvas.DrawLine(new SKPoint(ScaleDimension(right) + 1, ScaleDimension(_attribsFrame.Top) - ScaleDimension(pen.StrokeWidth)), new SKPoint(ScaleDimension(right) + 1, ScaleDimension(_attribsFrame.Bottom)), pen);
        }

        private void DrawProductsFrame(SKCanvas canvas)
        {
            // Cleared by UpdateResultsSectionVisibility when the results area is collapsed.
            if (!_drawProductFrame)
            {
                return;
            }
            DrawRect(canvas, _productsFrame, Colors.BorderColor().ToSKColor().ToPaint(SKPaintStyle.Stroke, 1));
        }

        /// <summary>
        /// Traces the rectangle as a closed path pushed outward by one stroke width on every side,
        /// with each coordinate passed through ScaleDimension before the offset is applied.
        /// </summary>
        private static void DrawRect(SKCanvas canvas, SKRect rect, SKPaint pen)
        {
            var path = new SKPath();
            path.MoveTo(ScaleDimension(rect.Left) - pen.StrokeWidth, ScaleDimension(rect.Top) - pen.StrokeWidth);
            path.LineTo(ScaleDimension(rect.Right) + pen.StrokeWidth, ScaleDimension(rect.Top) - pen.StrokeWidth);
            path.LineTo(ScaleDimension(rect.Right) + pen.StrokeWidth, ScaleDimension(rect.Bottom) + pen.StrokeWidth);
            path.LineTo(ScaleDimension(rect.Left) - pen.StrokeWidth, ScaleDimension(rect.Bottom) + pen.StrokeWidth);
            path.Close();
            canvas.DrawPath(path, pen);
        }
    }
}
