/*
 * Shows lifecycle results in a tabbed list under a two-option selector for general and lifecycle
 * information, with a list header between them. Picking an option calls UpdateTabs, which switches
 * the list and the header to the same tab index. Results come from a LifecycleManagementViewModel:
 * they are set when the binding context changes and reloaded through UpdateResults. Layout places
 * the selector first, then the header, then the list filling the remaining height.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.TabbedList;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities.Layout;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace VelbeVik.SubViews.LifecycleManagement
{
    public class TabbedListWithSwitcher : TileButtonBase2
    {
        private readonly TabbedListView _listView;
        private readonly OptionsSelector<int> _optionsSelector;
        private readonly LifecycleListHeader _listHeader;
        /// <summary>
        /// Each option's integer is the tab index passed to UpdateTabs and matches its position in
        /// this list; both texts are localized when the control is created.
        /// </summary>
        private readonly List<Tuple<int, string, Color>> tabSelectorOptions = new List<Tuple<int, string, Color>>
        {
            Tuple.Create(0, "LifecycleManagement_GeneralInformation".Localize(), Color.Black),
            Tuple.Create(1, "LifecycleManagement_LifecycleInformation".Localize(), Color.Black)
        };

        public TabbedListWithSwitcher()
        {
            _listView = new TabbedListView(ListViewCachingStrategy.RecycleElement)
            {
                AutomationId = "ResultsList",
                HasUnevenRows = true,
                BackgroundColor = Colors.BackgroundColor(),
                SeparatorVisibility = SeparatorVisibility.None,
                SeparatorColor = Color.Transparent,
                GroupHeaderTemplate = new DataTemplate(typeof(LifecycleGroupHeaderViewCell)),
                ItemTemplate = new DataTemplate(typeof(ProductLifecycleViewCell))
            };

            _listHeader = new LifecycleListHeader
            {
                IsVisible = false
            };

            _optionsSelector = new OptionsSelector<int> { Mode = OptionsSelectorMode.Default };

            foreach (Tuple<int, string, Color> item in tabSelectorOptions)
            {
                _optionsSelector.AddOption(item.Item1, item.Item2, item.Item3);
            }

            // The first option, general information, is selected at start, looked up by its text.
            _optionsSelector.SetDefaultSelection(tabSelectorOptions.First().Item2);
            _optionsSelector.SelectionCommand = new DelegateCommand<int>(UpdateTabs);

            Children.Add(_optionsSelector);
            Children.Add(_listView);
            Children.Add(_listHeader);
        }

        protected override bool IsDrawable => false;

        private void UpdateTabs(int index)
        {
            // ElementAtOrDefault returns null for an index outside the two options, so unknown
            // selections are ignored.
            if (tabSelectorOptions.ElementAtOrDefault(index) == null)
            {
                return;
            }

            _listView.SwitchTab(index);
            _listHeader.SwitchTab(index);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Other binding contexts leave ItemsSource unchanged.
            if (!(BindingContext is LifecycleManagementViewModel vm))
            {
                return;
            }

            _listView.ItemsSource = vm.Results;
        }

        public void Cleanup()
        {
            _listView.Cleanup();
        }

        /// <summary>
        /// Used to update results from results view model
        /// otherwise forms does not trigger item change and adds to it
        /// Changed so much that this was neccessary for performance 
        /// </summary>
        public void UpdateResults(bool resultsEmpty)
        {
            if (!(BindingContext is LifecycleManagementViewModel vm))
            {
                return;
            }

            // The header is shown only when there are results.
            _listHeader.IsVisible = !resultsEmpty;
            _listView.ItemsSource = null;
            // Grouping is changed while ItemsSource is null, so the list reloads vm.Results in the
            // new mode.
            _listView.IsGroupingEnabled = vm.GroupResults;
            _listView.ItemsSource = vm.Results;
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // Positions run top to bottom: the selector takes AppConstants.OptionsSelectorSize
            // plus a standard gap, the header its measured height, and the list the rest. With a
            // height of 800 and a header of 40, the list gets 800 minus 40 minus the selector size
            // and gap.
            var currentPosition = 0.0;

            _optionsSelector.Layout(new Rectangle(0, currentPosition, width, AppConstants.OptionsSelectorSize));
            currentPosition += AppConstants.OptionsSelectorSize + AppConstants.StandardSpace;

            Size listHeaderSize = _listHeader.Measure(width, height).Request;
            _listHeader.Layout(new Rectangle(0, currentPosition, width, listHeaderSize.Height));
            currentPosition += _listHeader.Height;

            _listView.Layout(new Rectangle(0, currentPosition, width, height - currentPosition));
            currentPosition += _listView.Height;

            // The returned height is the sum of the three placed heights plus the gap.
            return new Size(width, currentPosition);
        }
    }
}
