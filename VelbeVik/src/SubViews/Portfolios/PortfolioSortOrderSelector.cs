/*
 * A tile that holds only a picker of sort orders for a sortable view model. Binding fills the
 * picker from the view model's available orders and its current index. When the user picks an
 * order, the index is written back and ItemSelected is raised. PortfolioSortOrderHelper supplies
 * localized labels for the five portfolio sort orders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.DocumentationSection;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
using VelbeVik.Services.Language;

namespace VelbeVik.SubViews.Portfolios
{
    public class PortfolioSortOrderSelector : TileButtonBase2
    {
        private readonly SimplePicker _sortOrderPicker;

        public PortfolioSortOrderSelector()
        {
            // Clears the base tile's views so the picker is the only child.
            ClearAllViews();

            _sortOrderPicker = new SimplePicker();
            Children.Add(_sortOrderPicker);
        }

        protected override bool IsDrawable => false;

        public event EventHandler ItemSelected;

        protected override void OnBindingContextChanged()
        {
            var sortable = BindingContext as ISortableViewModel;
            if (sortable == null)
            {
                return;
            }

            _sortOrderPicker.ItemsSource = sortable.AvailableSortOrders.ToList();
            // The handler is detached while the index is set from the view model, so that change
            // neither writes back nor raises ItemSelected.
            _sortOrderPicker.SelectedIndexChanged -= PickerOnSelectedIndexChanged;
            _sortOrderPicker.SelectedIndex = sortable.CurrentSortIndex;
            _sortOrderPicker.SelectedIndexChanged += PickerOnSelectedIndexChanged;
        }

        private void PickerOnSelectedIndexChanged(object sender, EventArgs e)
        {
            var sortable = BindingContext as ISortableViewModel;
            if (sortable == null)
            {
                return;
            }

            // -1 means the picker has no selection, and that is never written to the view model.
            if (_sortOrderPicker.SelectedIndex == -1)
            {
                return;
            }

            sortable.CurrentSortIndex = _sortOrderPicker.SelectedIndex;
            ItemSelected?.Invoke(this, EventArgs.Empty);
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var y = 0.0;

            var searchHeight = _sortOrderPicker.Measure(width, height).Request;
            // The picker is at least three button sizes wide, or wider if its own request is
            // larger.
            searchHeight.Width = searchHeight.Width > AppConstants.ButtonSize * 3 ? searchHeight.Width : AppConstants.ButtonSize * 3;
            var searchBounds = GetBounds(SafeArea.Left + 2 * AppConstants.StandardSpace, y + 1.5 * AppConstants.StandardSpace, searchHeight.Width, searchHeight.Height);
            // Height is the picker plus 1.5 spaces above it and 1 space below; e.g. a 40-high
            // picker with a space of 8 gives 60.
            y += 2.5 * AppConstants.StandardSpace + searchBounds.Height;
            if (shouldLayout)
            {
                _sortOrderPicker.Layout(searchBounds);
            }

            return new Size(width, Math.Truncate(y));
        }
    }
    
    static class PortfolioSortOrderHelper
    {
        /// <summary>
        /// Builds a new dictionary on each call, so the labels are localized at call time.
        /// </summary>
        internal static Dictionary<PortfolioSortOrders, string> GetTranslations()
        {
            return new Dictionary<PortfolioSortOrders, string> {
                {PortfolioSortOrders.NameAsc, "SortOrder_NameAsc".Localize()},
                {PortfolioSortOrders.NameDesc, "SortOrder_NameDesc".Localize()},
                {PortfolioSortOrders.DateAsc, "SortOrder_DateAsc".Localize()},
                {PortfolioSortOrders.DateDesc, "SortOrder_DateDesc".Localize()},
                {PortfolioSortOrders.Natural, "SortOrder_Natural".Localize()}
            };
        }
    }
}
