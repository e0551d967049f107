/*
 * Shows the documentation section in one absolute layout: a document list, a no-results
 * placeholder, a filter side list and a loading overlay. The view follows its
 * BaseDocumentationSectionViewModel through events. When initialization ends, the side-list
 * filters are filled; a search start clears the list and shows the overlay; a source change
 * removes the overlay and binds the new items. LayoutChildren then picks the list or the
 * placeholder from the item count and the last source change's flag. CleanUpView detaches every
 * handler and removes the list, the placeholder and the side list.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Controls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.DocumentationSection;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Language;
using static VelbeVik.SubViews.InitialLoad.Views.LoadingContentView;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace VelbeVik.SubViews.DocumentationSection
{
    public class DocumentationSectionView : BindableContextBaseCustom<BaseDocumentationSectionViewModel>
    {
        private BaseDocumentationSectionViewModel _context;
        private PositionListView _list;
        private SimpleAbsolute _mainLayout;
        private LoadingContentLayout _loadingContentLayout;
        private DocumentationSideList _sideList;
        private PlaceholderControl _placeholder;
        /// <summary>
        /// Starts true, so the placeholder stays hidden until a source change passes false while
        /// the list holds no items.
        /// </summary>
        private bool _emptySearch = true;

        public override IEnumerable<string> Path => new[]
        {
            "Documentation_Section_Title".Localize(),
        };

        protected override void Prefill()
        {
            AutomationId = "DocumentationView";
            _mainLayout = new SimpleAbsolute
            {
                BackgroundColor = Colors.BackgroundColor(),
            };

            _list = new PositionListView(ListViewCachingStrategy.RecycleElementAndDataTemplate)
            {
                HasUnevenRows = true, 
                ItemTemplate = new DataTemplate(typeof(DocumentationListCell)), 
                AutomationId = "DocumentsList", 
                BackgroundColor = Colors.BackgroundColor(),
                SeparatorVisibility = SeparatorVisibility.None,
                SeparatorColor = Color.Transparent
            }; 

            _mainLayout.Children.Add(_list);

            _placeholder = new PlaceholderControl()
            {
                Text = "FullTextSearch_NoResults".Localize()
            };
            _mainLayout.Children.Add(_placeholder);

            _sideList = new DocumentationSideList();
            _mainLayout.Children.Add(_sideList);

            _loadingContentLayout = new LoadingContentLayout();

            _mainLayout.Children.Add(_loadingContentLayout);

            Content = _mainLayout;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            _context = BindingContext as BaseDocumentationSectionViewModel;

            if (_context == null)
                return;

            // These handlers are attached to the new context here and detached only in
            // CleanUpView.
            _context.InitializeEnded += ContextOnInitializeEnded;
            _context.SearchStarted += ContextOnSearchStarted;
            _context.SourceChanged += ContextOnSourceChanged;
            _context.CleanUpViewEvent += CleanUpView;
            _context.OpensFiltersSideMenuEvent += ContextOnOpensFiltersSideMenuEvent;
        }

        private void ContextOnSearchStarted(object sender, EventArgs e)
        {
            // Runs on the main thread because it changes UI elements. It re-creates the loading
            // overlay if a previous source change removed it, then empties the list.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (!_mainLayout.Children.Contains(_loadingContentLayout))
                {
                    _loadingContentLayout = new LoadingContentLayout();
                    _mainLayout.Children.Add(_loadingContentLayout);
                }

                _list.BeginRefresh();
                _list.ItemsSource = null;
                _list.EndRefresh();

                this.ForceLayout();
            });
        }

        private void ContextOnOpensFiltersSideMenuEvent(object sender, EventArgs eventArgs)
        {
            _sideList.TapCommand.Execute(null);
        }

        private void ContextOnInitializeEnded(object sender, EventArgs eventArgs)
        {
            Device.BeginInvokeOnMainThread(UpdateSource);
        }

        private void CleanUpView(object sender, EventArgs e)
        {
            if (_context != null)
            {
                _context.SearchStarted -= ContextOnSearchStarted;
                _context.SourceChanged -= ContextOnSourceChanged;
                _context.CleanUpViewEvent -= CleanUpView;
                _context.OpensFiltersSideMenuEvent -= ContextOnOpensFiltersSideMenuEvent;
                _context.InitializeEnded -= ContextOnInitializeEnded;
            }

            // The loading overlay is left in the layout; only the list, the placeholder and the
            // side list are removed.
            _mainLayout.Children.Remove(_list);
            _mainLayout.Children.Remove(_placeholder);
            _mainLayout.Children.Remove(_sideList);
        }

        private void ContextOnSourceChanged(object sender, bool emptySearch)
        {
            // Stored before the main-thread work so the layout pass started by ForceLayout sees
            // the new value.
            _emptySearch = emptySearch;
            Device.BeginInvokeOnMainThread(() =>
            {
                //Due to the problem of UnevenRows and LoadingContentLayout we need to remove that layout and create a new one when list values will be shown
                if (_mainLayout.Children.Contains(_loadingContentLayout))
                {
                    _loadingContentLayout.IsVisible = false;
                    _mainLayout.Children.Remove(_loadingContentLayout);
                }

                _list.BeginRefresh();
                // Clearing ItemsSource before assigning it again makes the list rebind even when
                // the view model returns the same collection instance, since setting a bindable
                // property to its current value does not propagate.
                _list.ItemsSource = null;
                _list.ItemsSource = _context.Items;
                _list.EndRefresh();

                this.ForceLayout();
            });
        }

        /// <summary>
        /// Fills the side list's filter sections from the view model: category names from each
        /// tuple's first element, the extension list and languages, and the category tree. It also
        /// wires the search and reset commands. If items already exist, they are shown at once with
        /// the flag set to true.
        /// </summary>
        private void UpdateSource()
        {
            var categories = _context.CategoryFilterList.Select(categoryString => categoryString.Item1);
            var availableLanguages = _context.AvailableFilterLanguages;
            _sideList.GetExtensionFilterSection().SetFiltersSource(categories, _context.ExtensionFilterList, availableLanguages);
            _sideList.GetCategoryFilterSection().SetCategoriesSource(_context.DocumentationTreeItems);
            _sideList.GetCategoryFilterSection().SearchCommand = _context.ExecuteSearch;
            _sideList.GetCategoryFilterSection().ResetFilterCommand = _context.ResetSelectedCategories;
            _sideList.ShowSelectedFiltersCommand = _context.ExecuteSearch;

            if (_context.Items.Any())
            {
                ContextOnSourceChanged(this, true);
            }
        }

        /// <summary>
        /// The placeholder shows only when there are no items and the last source change passed
        /// false; no items with _emptySearch true still lays out the empty list and hides the
        /// placeholder. The list's height excludes SafeArea.Bottom, and in the placeholder branch
        /// the list is not laid out again, so it keeps its previous bounds.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _mainLayout.Layout(new Rectangle(0, 0, width, height));
            _loadingContentLayout.Layout(new Rectangle(x, y, width, height));
            _sideList.SafeArea = SafeArea;
            _sideList.Layout(new Rectangle(x, y, width, height));

            if (_context.Items.Any() || _emptySearch)
            {
                _placeholder.IsVisible = false;
                _placeholder.Layout(GetBounds(x, y, 0, 0));
                _list.Layout(GetBounds(x, y, width, height - SafeArea.Bottom));
            }
            else
            {
                _placeholder.IsVisible = true;
                _placeholder.Layout(GetBounds(x, y, width, height));
            }

        }
    }
}
