/*
 * Shows the documents list below the filter header and switches between a loading overlay, the
 * list and a no-results placeholder. When a DocumentsBrowserViewModel becomes the binding context,
 * it subscribes to its events, adds optional filter buttons and hands the view-model commands to
 * the header. SearchStarted clears the list and restores the loading overlay. SourceChanged
 * removes the overlay and rebinds the items. ReloadFilters copies filter flags into the header and
 * redraws it. CleanUpViewEvent unsubscribes and removes the list and placeholder. Most UI updates
 * are marshalled to the main thread.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Controls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Language;
using VelbeVik.Services.Authentication;
using VelbeVik.SubViews.DocumentationSection;
using VelbeVik.SubViews.Products;
using static VelbeVik.SubViews.InitialLoad.Views.LoadingContentView;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using System.Linq;
using System.Collections;
using System;
using System.Collections.Generic;
using VelbeVik.Controls.DocumentationSection;
using Autofac;
using Xamarin.Forms;

namespace VelbeVik.SubViews.DocumentsBrowser
{
    public class DocumentsBrowserView : BindableContextBaseCustom<DocumentsBrowserViewModel>
    {
        private DocumentsBrowserViewModel _context;
        private DocumentsBrowserHeader _documentsBrowserHeader;
        private PositionListView _list;
        private LoadingContentLayout _loadingContentLayout;
        private SimpleAbsolute _mainLayout;
        private PlaceholderControl _placeholder;

        public override IEnumerable<string> Path
        {
            get
            {
                return new[] { "Documentation_Section_Title".Localize() };
            }
        }

        /// <summary>
        /// Builds the controls once. Children are added list, placeholder, loading overlay and
        /// header, in that order. LayoutChildren later puts the header at the top and the rest
        /// below it.
        /// </summary>
        protected override void Prefill()
        {
            Xamarin.Forms.Device.SetFlags(new List<string>() { "Expander_Experimental", "CollectionView_Experimental", "Markdown_Experimental", "SwipeView_Experimental", "Brush_Experimental" });
            Xamarin.Forms.Device.SetFlags(new List<string>() { "CarouselView_Experimental" });

            AutomationId = "DocumentationView";

            _mainLayout = new SimpleAbsolute
            {
                BackgroundColor = Colors.BackgroundColor()
            };

            _list = new PositionListView(Xamarin.Forms.ListViewCachingStrategy.RecycleElementAndDataTemplate)
            {
                SeparatorColor = Color.Transparent,
                ItemTemplate = new DataTemplate(typeof(DocumentationListCell)),
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                AutomationId = "DocumentsList",
                BackgroundColor = Colors.BackgroundColor()
            };

            _mainLayout.Children.Add(_list);

            _placeholder = new PlaceholderControl
            {
                Text = "FullTextSearch_NoResults".Localize()
            };

            _mainLayout.Children.Add(_placeholder);

            _loadingContentLayout = new LoadingContentLayout();
            _mainLayout.Children.Add(_loadingContentLayout);

            _documentsBrowserHeader = new DocumentsBrowserHeader();
            _mainLayout.Children.Add(_documentsBrowserHeader);


            Content = _mainLayout;
        }

        /// <summary>
        /// Calls ShowAvailabilityFilter before ShowLanguageFilter. Because both insert by index,
        /// this order sets the final button sequence. ResetFiltersCommand is assigned only in
        /// ContextOnReloadFilters.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            if (BindingContext is DocumentsBrowserViewModel modelContext)
            {
                _context = modelContext;

                _context.InitializeEnded += ContextOnInitializeEnded;
                _context.SearchStarted += ContextOnSearchStarted;
                _context.SourceChanged += ContextOnSourceChanged;
                _context.CleanUpViewEvent += CleanUpView;
                _context.ReloadFilters += ContextOnReloadFilters;
                _context.SelectionChanged += ContextOnSelectionChanged;

                if (modelContext.IsInternalUserLoggedIn)
                {
                    _documentsBrowserHeader.ShowAvailabilityFilter();
                }

                if (modelContext.LanguageFilterVisibility)
                {
                    _documentsBrowserHeader.ShowLanguageFilter();
                }

                _documentsBrowserHeader.OpenFiltersCommand = _context.OpenFiltersCommand;
                _documentsBrowserHeader.SelectFavoritesDocumentsCommand = _context.FavoriteFilterCommand;
                _documentsBrowserHeader.SelectFlaggedDocumentsCommand = _context.FlagFilterCommand;
                _documentsBrowserHeader.SortByNameCommand = _context.SortByNameCommand;
                _documentsBrowserHeader.SelectUnselectAllCommand = _context.SelectUnSelectAllCommand;                
                _documentsBrowserHeader.SelectUnselectAllCommand.CanExecute((_list.ItemsSource != null && _context.Items.Any()));
            }
        }

        /// <summary>
        /// Mirrors the view model's all-selected state on the select-all button.
        /// </summary>
        private void ContextOnSelectionChanged(object sender, EventArgs e)
        {
            _documentsBrowserHeader.SetSelectedAll(_context.SelectedAllItems);
        }

        /// <summary>
        /// SourceChanged removes the loading overlay, so a fresh one is created here when it is
        /// missing. Clearing ItemsSource and disabling select-all keep old results from being used
        /// during the search.
        /// </summary>
        private void ContextOnSearchStarted(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (!_mainLayout.Children.Contains(_loadingContentLayout))
                {
                    _loadingContentLayout = new LoadingContentLayout();
                    _mainLayout.Children.Add(_loadingContentLayout);
                }

                _list.BeginRefresh();                
                _list.ItemsSource = null;
                _documentsBrowserHeader.SelectAllButtonEnabled = false;
                _list.EndRefresh();

                ForceLayout();
            });
        }

        /// <summary>
        /// ShowDownloadedDocuments feeds the header's status flag. The flag and favorites commands
        /// are reassigned here, and the header's Invalidate then refreshes the highlights and the
        /// reset button's enabled state on the main thread.
        /// </summary>
        private void ContextOnReloadFilters(object sender, EventArgs eventArgs)
        {
            if (BindingContext is DocumentsBrowserViewModel modelContext)
            {
                _documentsBrowserHeader.IsAnyCategorySelected = modelContext.IsAnyCategorySelected;
                _documentsBrowserHeader.IsAnyKindSelected = modelContext.IsAnyKindSelected;
                _documentsBrowserHeader.IsAnyFormatSelected = modelContext.IsAnyFormatSelected;
                _documentsBrowserHeader.IsAnyLanguageSelected = modelContext.IsAnyLanguageSelected;
                _documentsBrowserHeader.IsDocumentStatusSelected = modelContext.ShowDownloadedDocuments;
                _documentsBrowserHeader.IsDocumentAvailabilitySelected = modelContext.IsDocumentAvailabilitySelected;

                _documentsBrowserHeader.SelectFlaggedDocumentsCommand = modelContext.FlagFilterCommand;
                _documentsBrowserHeader.SelectFavoritesDocumentsCommand = modelContext.FavoriteFilterCommand;

                _documentsBrowserHeader.ResetFiltersCommand = modelContext.ClearAllFiltersCommand;

                _documentsBrowserHeader.SelectUnselectAllCommand = modelContext.SelectUnSelectAllCommand;
                _documentsBrowserHeader.SelectUnselectAllCommand.CanExecute( (_list.ItemsSource != null && _context.Items.Any()));
                _documentsBrowserHeader.Invalidate();
            }
        }

        /// <summary>
        /// Pushes the initial items once the view model finishes initialising.
        /// </summary>
        private void ContextOnInitializeEnded(object sender, EventArgs eventArgs)
        {
           Device.BeginInvokeOnMainThread(UpdateSource);
        }

        /// <summary>
        /// Undoes the subscriptions made in OnBindingContextChanged. Only the list and placeholder
        /// are removed; the header and loading overlay stay.
        /// </summary>
        private void CleanUpView(object sender, EventArgs eventArgs)
        {
            if (_context != null)
            {
                _context.SearchStarted -= ContextOnSearchStarted;
                _context.SourceChanged -= ContextOnSourceChanged;
                _context.CleanUpViewEvent -= CleanUpView;
                _context.InitializeEnded -= ContextOnInitializeEnded;
                _context.ReloadFilters -= ContextOnReloadFilters;
                _context.SelectionChanged -= ContextOnSelectionChanged;
            }
            _mainLayout.Children.Remove(_list);
            _mainLayout.Children.Remove(_placeholder);
        }

        /// <summary>
        /// When true, LayoutChildren hides the placeholder even if there are no items. It starts
        /// true so nothing shows before the first result.
        /// </summary>
        private bool _emptySearch = true;

        /// <summary>
        /// Stores the flag at once, then updates the UI on the main thread. Setting ItemsSource to
        /// null first makes the list rebind even when Items is the same collection instance.
        /// Select-all is enabled only if there is at least one item.
        /// </summary>
        private void ContextOnSourceChanged(object sender, bool emptySearch)
        {
            _emptySearch = emptySearch;

            Device.BeginInvokeOnMainThread(() =>
            {
                if (_mainLayout.Children.Contains(_loadingContentLayout))
                {
                    _loadingContentLayout.IsVisible = false;
                    _mainLayout.Children.Remove(_loadingContentLayout);
                }

                _list.BeginRefresh();
                _list.ItemsSource = null;
                _list.ItemsSource = _context.Items;
                _documentsBrowserHeader.SelectAllButtonEnabled = _context.Items.Any();
                _list.EndRefresh();
                _documentsBrowserHeader.SelectUnselectAllCommand.CanExecute((_context.Items != null && _context.Items.Any()));
                ForceLayout();
            });
        }

        private void UpdateSource()
        {
            // The result is pushed at startup, even when it is empty. The true argument keeps the
            // placeholder hidden.
            if (_context.Items != null)
            {
                ContextOnSourceChanged(this, true);
            }
        }

        /// <summary>
        /// The header is measured at full width, and the list or placeholder fills the space below
        /// it down to the bottom safe area. For example, a 120-high header in a 700-high view with
        /// a 34 safe area leaves 546. The placeholder shows only when there are no items and the
        /// last search was not flagged empty.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _mainLayout.Layout(new Rectangle(0, 0, width, height));

            var headerSize = _documentsBrowserHeader.GoodMeasure(width, height, MeasureConstraint.Width);
            _documentsBrowserHeader.Layout(new Rectangle(0, 0, width, headerSize.Height));

            var offset = headerSize.Height;

            _loadingContentLayout.Layout(new Rectangle(x, offset, width, height));

            if (_context.Items.Any() || _emptySearch)
            {
                _placeholder.IsVisible = false;
                _placeholder.Layout(GetBounds(x, offset, 0, 0));
                _list.Layout(GetBounds(x, offset, width, height - offset - SafeArea.Bottom));
            }
            else
            {
                _placeholder.IsVisible = true;
                _placeholder.Layout(GetBounds(x, offset, width, height - offset - SafeArea.Bottom));

            }
        }
    }
}
