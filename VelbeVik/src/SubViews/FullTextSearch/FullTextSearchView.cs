/*
 * Full-text search page that shows a reloadable result list, or a no-results placeholder that
 * takes the list's space. On binding it subscribes to the view model's lifecycle and update
 * events. AttachEvents and DetachEvents hook the shared search event holder, so typed text feeds
 * TextToSearch and filter changes select a language. CleanupView removes every view-model
 * subscription. A search runs in two stages: the local update reloads the list and then queues the
 * remote search; if the remote stage finds nothing, there are no local items and the query is
 * non-empty, the placeholder is shown.
 */
using System;
using System.Collections.Generic;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Headers;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using VelbeVik.VmServices.Search;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Autofac.Core;
using Xamarin.Forms;

namespace VelbeVik.SubViews.FullTextSearch
{
    public class FullTextSearchView : SafeAreaViewBase<FullTextSearchViewModel>
    {
        public override IEnumerable<string> Path => new [] { "FullTextSearch_Title".Localize() };

        private readonly FullTextSearchEventsHolder _fullTextSearchEvents;
        
        private SimpleAbsolute _layout;
        private ReloadableListView _list;
        private PlaceholderControl _placeholder;

        /// <summary>
        /// True only after a completed search came back empty for a non-empty query; cleared when a
        /// local update ends. LayoutChildren reads it to choose between list and placeholder.
        /// </summary>
        private bool _emptySearch;
        
        public FullTextSearchView()
        {
            AutomationId = "SearchView";
            _fullTextSearchEvents = Resolver.Resolve<FullTextSearchEventsHolder>();
        }
        
        private void OnFiltersChanged(object sender, AdvancedFilters e)
        {
            (BindingContext as FullTextSearchViewModel)?.SelectLanguageCommand.Execute(e.Language);
        }
        
        private void FullTextSearchEventsOnTextEvent(object sender, EventArgs eventArgs)
        {
            if (!(BindingContext is FullTextSearchViewModel viewModel))
                return;

            // The direct cast requires the holder to raise TextEvent with TextChangedEventArgs;
            // any other argument type throws here.
            viewModel.TextToSearch = ((TextChangedEventArgs)eventArgs).NewTextValue;
        }

        protected override void AddContent()
        {
            _layout = new SimpleAbsolute { BackgroundColor = Colors.BackgroundColor() };
            Content = _layout;

            _list = new ReloadableListView(ListViewCachingStrategy.RecycleElement)
            {
                Header = new DummyHeader(),
                Footer = new DummyHeader(),
                HasUnevenRows = true,
                SeparatorColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = new SearchDataTemplateSelector(),
                AutomationId = "FullTextSearchList",
                BackgroundColor = Colors.BackgroundColor()
            };

            _layout.Children.Add(_list);

            _placeholder = new PlaceholderControl
            {
                Text = "FullTextSearch_NoResults".Localize()
            };

            _layout.Children.Add(_placeholder);

            Content = _layout;
        }

        /// <summary>
        /// Each handler added here is removed in CleanupView, which the view model raises.
        /// </summary>
        protected override void OnBindingChanged(FullTextSearchViewModel context)
        {
            context.AttachEvents += AttachEvents;
            context.DetachEvents += DetachEvents;
            context.CleanupView += CleanupView;
            context.LocalUpdateStarted += OnLocalUpdateStarted;
            context.LocalUpdateEnded += OnLocalUpdateEnded;
            context.SearchRequested += OnSearchRequested;
            context.RemoteUpdateEnded += OnRemoteUpdateEnded;
        }

        private void OnSearchRequested(object sender, EventArgs e)
        {
            // Hides the placeholder as soon as a search is requested, before any results arrive.
            _placeholder.IsVisible = false;
        }

        private void AttachEvents(object sender, EventArgs eventArgs)
        {
            _fullTextSearchEvents.TextEvent += FullTextSearchEventsOnTextEvent;
            _fullTextSearchEvents.AdvancedSearchEvent += OnFiltersChanged;
        }

        private void DetachEvents(object sender, EventArgs eventArgs)
        {
            _fullTextSearchEvents.TextEvent -= FullTextSearchEventsOnTextEvent;
            _fullTextSearchEvents.AdvancedSearchEvent -= OnFiltersChanged;
        }

        private void CleanupView(object sender, EventArgs e)
        {
            // Without a bound view model there are no subscriptions to remove.
            if (!(BindingContext is FullTextSearchViewModel context))
                return;
			
            context.AttachEvents -= AttachEvents;
            context.DetachEvents -= DetachEvents;
            context.CleanupView -= CleanupView;
            context.LocalUpdateStarted -= OnLocalUpdateStarted;
            context.LocalUpdateEnded -= OnLocalUpdateEnded;
            context.SearchRequested -= OnSearchRequested;
            context.RemoteUpdateEnded -= OnRemoteUpdateEnded;
        }

        private void OnLocalUpdateEnded(object sender, EventArgs e)
        {
            object ctx = BindingContext;
            if (ctx is FullTextSearchViewModel viewModel)
            {
                HideEmptyResultPlaceholder();
                _list.ReloadSource(viewModel.ViewItems);
                _list.EndRefresh();

                // The remote search is queued on the main thread instead of run inline, and it
                // only ever follows a finished local update.
                Device.BeginInvokeOnMainThread(() =>
                    {
                        viewModel.SearchRemoteCommand?.Execute(null);
                    }
                );
            }
        }

        private void OnLocalUpdateStarted(object sender, EventArgs e)
        {
            _list.BeginRefresh();
        }

        private void OnRemoteUpdateEnded(object sender, bool hasResults)
        {
            if (!(BindingContext is FullTextSearchViewModel viewModel))
                return;

            // Remote hits or local items mean the list has content, so the placeholder stays
            // hidden.
            if (hasResults || viewModel.HasLocalItems)
                return;

            // An empty or null query with no results keeps the list rather than showing the
            // placeholder.
            if (!string.IsNullOrEmpty(viewModel.TextToSearch))
            {
                ShowEmptyResultPlaceholder();
            }
        }

        private void ShowEmptyResultPlaceholder()
        {
            _emptySearch = true;
            // ForceLayout leads to LayoutChildren, which reads _emptySearch to pick the visible
            // child.
            base.ForceLayout();
        }
        
        private void HideEmptyResultPlaceholder()
        {
            _emptySearch = false;
            base.ForceLayout();
        }
        
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _layout.Layout(new Rectangle(x, y, width, height));
            // Normally the placeholder is hidden at zero size, and the list gets the full width
            // with the bottom safe-area inset removed from its height. When empty, the placeholder
            // fills the whole area and the list is not laid out again.
            if (!_emptySearch)
            {
                _placeholder.IsVisible = false;
                _placeholder.Layout(GetBounds(0, 0, 0, 0));
                _list.Layout(GetBounds(0, 0, width, height - SafeArea.Bottom));
            }
            else
            {
                _placeholder.IsVisible = true;
                _placeholder.Layout(GetBounds(0, 0, width, height));
            }
        }
    }
}
