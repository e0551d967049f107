using System.Collections.Generic;
using System.Linq;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
using static System.Math;
using VelbeVik.Services.Utilities;

namespace VelbeVik.SubViews.LifecycleManagement
{
    /// <summary>
    /// Row of tab buttons of equal width. Tapping one selects it and forwards its index to
    /// TabSelectedCommand.
    /// </summary>
    public class TabSwitcher : TileButtonBase2
    {
        private readonly IList<TabButton> _tabButtons;

        private readonly DelegateCommand<int> _tabChangedCommand;

        private int _selectedTabIndex;
        private Color _borderColor;

        public TabSwitcher()
        {
            // Each button passes its own index as CommandParameter, which is then assigned to
            // SelectedTabIndex.
            _tabChangedCommand = new DelegateCommand<int>(index =>
            {
                SelectedTabIndex = index;
            });

            _tabButtons = new List<TabButton>();
            // Set before any buttons exist; buttons created later copy this colour in CreateTab.
            BorderColor = AppConstants.ColorBlack;

            Children.Clear();
        }

        public Color BorderColor
        {
            get => _borderColor;
            set
            {
                _borderColor = value;

                foreach (var button in _tabButtons)
                {
                    button.BorderColor = _borderColor;
                }
            }
        }

        /// <summary>
        /// Responsible for handling the tab changed event by performing any required state updates.
        /// </summary>
        private void OnTabChanged()
        {
            // The external command runs before the Selected flags on the buttons are updated.
            if (TabSelectedCommand != null && TabSelectedCommand.CanExecute(_selectedTabIndex))
            {
                TabSelectedCommand.Execute(_selectedTabIndex);
            }

            for (var i = 0; i < _tabButtons.Count; i++)
                _tabButtons[i].Selected = i == _selectedTabIndex;
        }

        /// <summary>
        /// Gets or sets a command to be invoked when the active tab is changed.
        /// </summary>
        public DelegateCommand TabSelectedCommand { get; set; }

        /// <summary>
        /// The titles of each switcher tab.
        /// </summary>
        public IEnumerable<string> Tabs
        {
            // Returns a snapshot, so changing the returned list does not change the tabs.
            get => _tabButtons.Select(button => button.Text).ToList();
            set => UpdateTabs(value);
        }

        /// <summary>
        /// Updates the current switcher with the provided set of tabs.
        /// </summary>
        /// <param name="tabs"></param>
        private void UpdateTabs(IEnumerable<string> tabs)
        {
            // Batching keeps the many child additions from triggering a layout for each one.
            BatchBegin();

            var items = tabs.ToList();

            // The list is cleared, and the old buttons are removed from Children.
            foreach (var oldButton in _tabButtons)
                Children.Remove(oldButton);
            _tabButtons.Clear();
            for (var i = 0; i < items.Count; i++)
            {
                var tab = CreateTab(items[i], i);

                // The current selection index is kept across a reset. If it is beyond the new
                // count, no tab is marked as selected.
                if (i == _selectedTabIndex)
                {
                    tab.Selected = true;
                }

                _tabButtons.Add(tab);
                Children.Add(tab);
            }

            //Show the border on the last tab.
            if (_tabButtons.Any())
            {
                _tabButtons.Last().IsLeftBorderVisible = true;
            }

            MakeDirty();

            BatchCommit();
        }

        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set
            {
                // Setting the index always runs OnTabChanged, even when the value is unchanged,
                // and the index is not range-checked.
                _selectedTabIndex = value;
                OnTabChanged();
            }
        }

        /// <summary>
        /// Creates an instance of <see cref="TabButton"/>.
        /// </summary>
        /// <param name="text">The text for the tab</param>
        /// <param name="tabIndex">The position index of the specified tab</param>
        /// <returns>Instance of tab button created.</returns>
        private TabButton CreateTab(string text, int tabIndex)
        {
            var button = new TabButton
            {
                Text = text,
                Command = _tabChangedCommand,
                CommandParameter = tabIndex,
                BorderColor = BorderColor
            };

            return button;
        }

        protected override bool IsDrawable => false;

        protected override Size OnGoodLayout(double width,
            double height,
            bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            if (shouldLayout)
            {
                // The width is split evenly. With no tabs, this division by zero gives infinity,
                // but the loop below does not run.
                var tabWidth = width / _tabButtons.Count;
                var currentX = 0.0;
                foreach (var tabButton in _tabButtons)
                {
                    tabButton.Layout(GetBounds(currentX, 0, tabWidth, height));
                    currentX += tabWidth;
                }
            }

            // Takes whatever size it is given; this control does not measure its content.
            return new Size(width, height);
        }
    }
}
