/*
 * Results row for the sub-product filter: a label showing the view model's total count text, and a
 * keyword entry where every text change writes KeyWord and runs SearchSubProductCommand. Count
 * updates arrive through TotalCountChanged and are applied on the main thread. Layout puts the two
 * side by side, or stacks them when AppConstants.IsCompact is set.
 */
namespace VelbeVik.SubViews.Products.SubProduct
{
    using System;
    using VelbeVik.Controls;
    using VelbeVik.Controls.BasicControls;
    using VelbeVik.Controls.ControlsBase;
    using VelbeVik.Services.Language;
    using VelbeVik.Utilities;
    using VelbeVik.Utilities.Layout;
    using Xamarin.Forms;

    public class SubProductFilterSearcherSection : TileButton2
    {
        private readonly ExtendedLabel _totalResultsLabel;
        private readonly SearchEntry _keyWordEntry;

        public SubProductFilterSearcherSection()
        {
            _totalResultsLabel = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandardBoldSingleLine,
                BackgroundColor = Color.Transparent
            };
            Children.Add(_totalResultsLabel);

            _keyWordEntry = new SearchEntry()
            {
                Placeholder = "SubProductFilter_KeyWord".Localize(),
                BackgroundColor = Colors.ControlsBackgroundColor(),
            };
            _keyWordEntry.IsIconVisible = false;
            Children.Add(_keyWordEntry);
        }

        protected override void OnBindingContextChanged()
        {
            var ctx = BindingContext as SubProductFilterViewModel;
            if (ctx == null)
            {
                return;
            }

            _totalResultsLabel.Text = ctx.TotalCountText;
            // Removing before adding keeps a single subscription when the binding context is set
            // again.
            ctx.TotalCountChanged -= CtxOnTotalCountChanged;
            ctx.TotalCountChanged += CtxOnTotalCountChanged;

            _keyWordEntry.TextChanged -= KeyWordEntryOnTextChanged;
            _keyWordEntry.TextChanged += KeyWordEntryOnTextChanged;
        }

        /// <summary>
        /// Runs a search on every text change, not only on submit.
        /// </summary>
        private void KeyWordEntryOnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            var ctx = BindingContext as SubProductFilterViewModel;
            if (ctx == null)
            {
                return;
            }

            ctx.KeyWord = _keyWordEntry.Text;
            ctx.SearchSubProductCommand.Execute(null);
        }

        private void CtxOnTotalCountChanged(object sender, EventArgs eventArgs)
        {
            // The view model is taken from the sender rather than from BindingContext.
            var ctx = sender as SubProductFilterViewModel;
            if (ctx == null)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                _totalResultsLabel.Text = ctx.TotalCountText;
            });
        }

        /// <summary>
        /// Chooses the side-by-side or stacked arrangement from the global compact flag; width is
        /// the only input either arrangement uses.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            if (!AppConstants.IsCompact)
            {
                return NormalLayout(width);
            }

            return CompactLayout(width);
        }

        private Size NormalLayout(double width)
        {
            var space = AppConstants.StandardSpace;

            // halfWidth here is a third of the width left after two spaces: width 320 and space 10
            // give 100.
            var halfWidth = Math.Floor((width - 2 * space) / 3);
            var resultsSize = _totalResultsLabel.MeasureText(halfWidth, double.PositiveInfinity);

            var wordEntrySize = _keyWordEntry.GoodMeasure(halfWidth, double.PositiveInfinity, MeasureConstraint.Width);
            // The entry gets three times its measured width, capped at that third.
            var wordEntryCalcWidth = Math.Min(wordEntrySize.Width * 3, halfWidth);
            var headerHeight = Math.Max(resultsSize.Height, wordEntrySize.Height);

            var x = 0.0;
            // y - resultsSize.Height equals (headerHeight - resultsSize.Height) / 2, so the label
            // is centred vertically in the row, like the entry.
            var y = (headerHeight + resultsSize.Height) / 2;
            _totalResultsLabel.Layout(GetBounds(x, y - resultsSize.Height, halfWidth, resultsSize.Height));

            // The entry is right-aligned, ending one space short of the right edge.
            x = width - wordEntryCalcWidth - space;
            _keyWordEntry.Layout(GetBounds(x, (headerHeight - wordEntrySize.Height) / 2, wordEntryCalcWidth, wordEntrySize.Height));

            return new Size(width, headerHeight);
        }

        /// <summary>
        /// Stacks the count label above the entry with one space between them; the entry is capped
        /// at twice its measured width or at width minus half a space.
        /// </summary>
        private Size CompactLayout(double width)
        {
            var space = AppConstants.StandardSpace;

            double x = 0;
            double y = 0;

            var resultsSize = _totalResultsLabel.MeasureText(width, double.PositiveInfinity);
            _totalResultsLabel.Layout(GetBounds(x, y, resultsSize.Width, resultsSize.Height));
            y += resultsSize.Height + space;

            var halfWidth = width - space / 2;
            var wordEntrySize = _keyWordEntry.Measure(halfWidth, double.PositiveInfinity).Request;
            var wordEntryCalcWidth = Math.Min(halfWidth, wordEntrySize.Width * 2);
            _keyWordEntry.Layout(GetBounds(x, y, wordEntryCalcWidth, wordEntrySize.Height));
            y += wordEntrySize.Height;

            return new Size(width, y);
        }
    }
}
