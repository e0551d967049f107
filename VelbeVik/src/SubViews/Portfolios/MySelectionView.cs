/*
 * Shows the user's selection as a list that switches between grouped and flat mode, with a side
 * drawer for filtering and a bottom tile for adding a new item. AddContent builds the layout and
 * hooks the drawer events. OnBindingContextChanged then wires the list, the drawer's filter, the
 * top bar filter button and the add tile to the view model, and it does nothing until AddContent
 * has created the list. The list shows Groups with grouping on, or flat Items whenever the drawer
 * is open or a filter or extension filter is active. Drawer events and the view model's filter
 * flag hide or restore the other top bar items and switch the mode through ChangeDataTemplate.
 */
using VelbeVik.Base.SideDrawer;
using VelbeVik.Controls;
using VelbeVik.Controls.AZView;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Headers;
using VelbeVik.Controls.TopBar.TopBarDynamicItem;
using VelbeVik.Services.Document;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.ViewModels;
using VelbeVik.ViewModels.Interfaces;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using Xamarin.Forms;
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Base.GenericCell;
using System.Collections.Generic;
using VelbeVik.Utilities.Layout;

namespace VelbeVik.SubViews.Portfolios
{
    public class MySelectionView : SortableView<MySelectionFilterViewModel>, IBackable
    {
        private PortfolioFooterContainer _mainLayout;
        private TileButton2 _addNewPresentationButton;
        private PositionListView _list;
        private SideDrawer<FolderFilter> _sideDrawer;
        private FolderFilter _folderFilter;
        /// <summary>
        /// Stays visible when HideOtherTopBarItems hides the rest, so the drawer can still be
        /// toggled while a filter is active.
        /// </summary>
        private readonly TopBarItem _filterButtonTopBarItem;
        /// <summary>
        /// Its icon swaps between black and red in OnFilterIsActiveChanged to show whether a filter
        /// is active.
        /// </summary>
        private readonly IconButton _openFilterButton;


        public override IEnumerable<string> Path => new[]
        {
            "MySelection_Overview_Title".Localize()
        };

        public MySelectionView()
        {
            _openFilterButton = new IconButton
            {
                Icon = SvgImageProvider.FilterBlack,
                BackgroundColor = Color.Transparent,
                AutomationId = "TopBar_FilterButton"
            };
            _filterButtonTopBarItem = new TopBarItem(_openFilterButton)
            {
                IsEnabled = true,                
            };

            // Existing items are removed first, so the filter button is the only top bar item this
            // constructor leaves.
            ClearTopBarItems();
            AddTopBarItem(_filterButtonTopBarItem);
        }

        public async Task OnBackAsync()
        {
            var context = BindingContext as MySelectionFilterViewModel;
            if (context != null)
            {
                // The view model handles the back step first, and its Items or Groups may then
                // differ, so the list source is chosen again for the current mode.
                await context.OnBackAsync();
                UpdateContent(context);
            }
        }

        protected override void AddContent()
        {
            base.AddContent();

            AutomationId = "MySelectionView";
            
            _mainLayout = new PortfolioFooterContainer
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                MinimumHeightRequest = 1,
                BackgroundColor = Colors.BackgroundColor()
            };

            Content = _mainLayout;

            _list = new PositionListView(ListViewCachingStrategy.RecycleElement)
            {
                Header = new DummyHeader(),
                Footer = new DummyHeader(),
                SeparatorColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                HasUnevenRows = true
            };
            _mainLayout.Children.Add(_list, _list.Bounds, AbsoluteLayoutFlags.HeightProportional);

            _addNewPresentationButton = new TileButton2
            {
                Icon = SvgImageProvider.NewPortfolioImageBlack,
                Kind = TileButton2.TileButtonStyle.WireFrame,
                TranslationKey = "MySelection_Section_Portfolios_AddPortfolio",
                // no left/right margin is required but managed by the tile
                Margin = new Thickness(0d, 0, 0d, AppConstants.StandardSpace)
            };

            // The container holds the add tile as its bottom button, and LayoutChildren shortens
            // the list by this tile's height.
            _mainLayout.BottomButton = _addNewPresentationButton;

            _folderFilter = new FolderFilter();
            _sideDrawer = new SideDrawer<FolderFilter>(_folderFilter);
            _sideDrawer.DrawerOpened += OnSideDrawerOpened;
            _sideDrawer.DrawerOpeningStarted += OnDrawerOpeningStarted;
            _sideDrawer.DrawerClosed += OnSideDrawerClosed;
            _sideDrawer.DrawerClosingStarted += OnSideDrawerClosingStarted;

            // The drawer is added after the list, so it lies above it. Its four events keep the
            // top bar, the add tile and the list mode in step with the drawer.
            _mainLayout.Children.Add(_sideDrawer);
        }
        
        private bool IsFilterOpened => _sideDrawer.IsDrawerOpen;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (!(BindingContext is MySelectionFilterViewModel context))
            {
                return;
            }

            // _list is null until AddContent has run, so a context set before then leaves the view
            // unwired until the binding context changes again.
            if (_list == null)
            {
                return;
            }

            _list.ItemTemplate = new MySelectionFilterCellDataTemplateSelector();
            _list.GroupHeaderTemplate = new DataTemplate(typeof(MySelectionViewCellHeader));
            _list.IsGroupingEnabled = true;

            context.PropertyChanged += OnPropertyChanged;
            // Removing before adding keeps a single FilterIsActiveChanged subscription when the
            // same view model is bound again.
            context.FilterIsActiveChanged -= OnFilterIsActiveChanged;
            context.FilterIsActiveChanged += OnFilterIsActiveChanged;

            _folderFilter.ClearFilterCommand = context.ClearFilterCommand;
            // Both this command and the top bar button run the drawer's tap command, so they
            // toggle the same drawer.
            _folderFilter.ShowSelectedFiltersCommand = new DelegateCommand(() =>
            {
                _sideDrawer.TapCommand?.Execute(null);
            });

            _addNewPresentationButton.Command = context.AddItemCommand;
            _addNewPresentationButton.Text = context.AddNewTitle;
            _addNewPresentationButton.IsEnabled = context.AddNewVisible;

            _filterButtonTopBarItem.IsVisible = context.CanFilter;
            _filterButtonTopBarItem.Command  = new DelegateCommand(() =>
            {
                _sideDrawer.TapCommand?.Execute(null);
            });

            // Only the first element of each category tuple goes to the filter as a category name;
            // the format list is passed whole.
            var categoryFormatList = context.CategoryFilterList.Select(categoryString => categoryString.Item1);
            _folderFilter.SetExtensionFilterItems(categoryFormatList, context.FormatFilterList);
            _folderFilter.BindingContext = context;

            // With a filter already active at bind time, only the filter button stays in the top
            // bar.
            if (context.IsFilterActive || context.IsExtensionFilterActive)
            {
                HideOtherTopBarItems();
            }

            // Flat mode when either filter is active, matching the flat Items UpdateContent hands
            // the list.
            ChangeDataTemplate(context.IsFilterActive || context.IsExtensionFilterActive);

            UpdateContent(context);
        }

        private void OnDrawerOpeningStarted(object sender, EventArgs e)
        {
            // Each drawer handler returns early while a filter is active. The view is then already
            // flat with a trimmed top bar, and opening or closing the drawer must not regroup it.
            if (!(BindingContext is MySelectionFilterViewModel context) ||
                context.IsFilterActive ||
                context.IsExtensionFilterActive)
            {
                return;
            }

            // On opening, the add tile is hidden and the filter is loaded with the view model's
            // root hierarchy items.
            HideOtherTopBarItems();
            _addNewPresentationButton.IsVisible = false;
            _folderFilter.SetHierarchyFilterItems(context.GetRootFilterViewItems());
        }

        private void OnSideDrawerOpened(object sender, EventArgs e)
        {
            if (!(BindingContext is MySelectionFilterViewModel context) ||
                context.IsFilterActive ||
                context.IsExtensionFilterActive)
            {
                return;
            }

            // The list switches to flat mode only once the drawer is fully open.
            ChangeDataTemplate(true);
        }

        private void OnSideDrawerClosingStarted(object sender, EventArgs e)
        {
            if (!(BindingContext is MySelectionFilterViewModel context) ||
                context.IsFilterActive ||
                context.IsExtensionFilterActive)
            {
                return;
            }

            // Closing undoes the opening steps: the top bar items and add tile come back, and the
            // hierarchy items are dropped from the filter.
            EnableAllTopBarItems();
            _addNewPresentationButton.IsVisible = true;
            _folderFilter.RemoveFilterItems();
        }

        private void OnSideDrawerClosed(object sender, EventArgs e)
        {
            if (!(BindingContext is MySelectionFilterViewModel context) ||
                context.IsFilterActive ||
                context.IsExtensionFilterActive)
            {
                return;
            }

            // Grouped mode returns only after the drawer has fully closed.
            ChangeDataTemplate(false);            
        }

        /// <summary>
        /// The red icon marks an active filter; clearing it restores the black icon and, with the
        /// drawer closed, shows the other top bar items and the grouped list again.
        /// </summary>
        private void OnFilterIsActiveChanged(object sender, bool isActive)
        {
            if (isActive)
            {
                HideOtherTopBarItems();
                _openFilterButton.Icon = SvgImageProvider.FilterRed;
            }
            else
            {
                _openFilterButton.Icon = SvgImageProvider.FilterBlack;
                // While the drawer is open, restoring is left to the closing handlers. They now
                // run their steps because the filter is no longer active.
                if (!IsFilterOpened)
                {
                    EnableAllTopBarItems();
                    _addNewPresentationButton.IsVisible = true;
                    ChangeDataTemplate(false);
                }
            }
        }

        private void EnableAllTopBarItems()
        {
            foreach (var topBarItem in TopBarItems)
            {
                topBarItem.IsVisible = true;
            }
        }

        private void HideOtherTopBarItems()
        {
            // Every item except the filter button is hidden.
            foreach (var topBarItem in TopBarItems.Where(x => x != _filterButtonTopBarItem))
            {
                topBarItem.IsVisible = false;
            }
        }

        private void ChangeDataTemplate(bool isFilterMode)
        {
            // Batching turns the source reset, the grouping switch and the new source into one
            // update. The source is cleared first, so the old items are not read under the new
            // grouping setting.
            _list.BatchBegin();     
            _list.ItemsSource = null;
            _list.IsGroupingEnabled = !isFilterMode;

            // UpdateContent dereferences the view model, so this must only run while a
            // MySelectionFilterViewModel is bound.
            UpdateContent(BindingContext as MySelectionFilterViewModel);
            _list.BatchCommit();
        }

        private void OnPropertyChanged(object context, PropertyChangedEventArgs args)
        {
            // Only changes to Items or Groups refresh the list; all other property changes are
            // ignored.
            if (args.PropertyName == nameof(MySelectionFilterViewModel.Items) ||
                args.PropertyName == nameof(MySelectionFilterViewModel.Groups))
            {
                UpdateContent(BindingContext as MySelectionFilterViewModel);
            }             
        }

        private void UpdateContent(MySelectionFilterViewModel context)
        {
            // The list gets flat Items when the drawer is open or either filter is active, and
            // Groups otherwise. This choice has to match the IsGroupingEnabled value set by
            // ChangeDataTemplate.
            if (IsFilterOpened ||
                context.IsFilterActive || 
                context.IsExtensionFilterActive)
            {
                _list.ItemsSource = context.Items;
            }
            else
            {
                _list.ItemsSource = context.Groups;
            }

            ForceLayout();
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            base.LayoutChildren(x, y, width, height);

            _mainLayout.Layout(new Rectangle(x, y, width, height));

            // The drawer is given the current safe area before it is laid out over the full area,
            // like the main container.
            _sideDrawer.SafeArea = SafeArea;
            _sideDrawer.Layout(new Rectangle(x, y, width, height));

            // The list ends above the add tile and the bottom safe area: height 800, safe bottom
            // 34 and tile height 60 give a list height of 706. The tile's Height comes from its
            // last layout, so before the tile is first laid out it is not the tile's real height.
            var buttonHeight = _addNewPresentationButton.Height;
          
            _list.Layout(GetBounds(0, 0, width, height - SafeArea.Bottom - buttonHeight));
        }
    }

    /// <summary>
    /// Group header cell that shows each group's name on a header button.
    /// </summary>
    public class MySelectionViewCellHeader : ViewCellBase
    {
        public MySelectionViewCellHeader()
        {
            viewButton = new AZViewCellHeaderButton();
            View = viewButton;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is IItemsGroup group)
            {
                // The automation id is set only once. If this cell is later bound to another
                // group, it keeps the first group's id while its text follows the new group.
                if (viewButton.AutomationId == null)
                {
                    viewButton.AutomationId = group.AutomationId;
                }
                viewButton.Text = group.Name;
            }
        }
    }

}
