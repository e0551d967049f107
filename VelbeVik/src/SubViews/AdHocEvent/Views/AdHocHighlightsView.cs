/*
 * Shows the event highlights in a recycling list, with a "no highlights" placeholder layered in
 * the same absolute layout. Items come from AdHocHighlightsViewModel when the binding context is
 * set, and again whenever it raises OnHighlightsItemsSourceChange. In LayoutChildren, the last
 * received sequence decides whether the list or the placeholder is shown.
 */
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls;
using VelbeVik.Controls.AdHocEvent;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.AdHocEvent.ViewModels;
using VelbeVik.SubViews.Base;
using Xamarin.Forms;

namespace VelbeVik.SubViews.AdHocEvent.Views
{
    public class AdHocHighlightsView : BindableContextBaseCustom<AdHocHighlightsViewModel>
    {
        private PositionListView _list;
        private IEnumerable<HighlightItem> _highlightsItemsSource;
        private SimpleAbsolute _mainLayout;
        private PlaceholderControl _placeholder;

        protected override void Prefill()
        {
            AutomationId = "Hightlights";
            _mainLayout = new SimpleAbsolute();
            _list = new PositionListView(ListViewCachingStrategy.RecycleElement)
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                SeparatorColor = Color.Transparent,
                ItemTemplate = new AdHocEventCellDataTemplateSelector(),
                AutomationId = "HightlightsList",
                IsItemClickEnabled = false
            };
            _mainLayout.Children.Add(_list);
            _placeholder = new PlaceholderControl { Text = "AdHoc_NoHighlights".Localize() };
            _mainLayout.Children.Add(_placeholder);
            Content = _mainLayout;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is AdHocHighlightsViewModel context)
            {
                context.OnHighlightsItemsSourceChange += ContextOnOnHighlightsItemsSourceChange;
                _highlightsItemsSource = context.GetHighlightsItemsSource();
                _list.ItemsSource = _highlightsItemsSource;
            }
        }

        private void ContextOnOnHighlightsItemsSourceChange(object sender, IEnumerable<HighlightItem> e)
        {
            // The field is updated at once so the next layout pass sees the new items. ItemsSource
            // is assigned on the main thread, so the event can be raised from any thread.
            _highlightsItemsSource = e;

            Device.BeginInvokeOnMainThread(() =>
            {
                _list.ItemsSource = _highlightsItemsSource;
            });
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Finds a StickyHeader sibling in the parent layout and reserves the gap between its
            // max and min height at the top. For example, 300 and 100 give 200, so the layout
            // starts at y 200 and loses 200 of height. Without a header, the null-propagated
            // difference becomes 0.
            var stickyHeader = (Parent as SubViews.Base.AbsoluteLayout)?.Children.FirstOrDefault(child => child is Controls.StickyHeader.StickyHeader) as Controls.StickyHeader.StickyHeader;
            double stickyHeaderHeightDifference = stickyHeader?.ControlMaxHeight - stickyHeader?.ControlMinHeight ?? 0;
            height -= stickyHeaderHeightDifference;
            _mainLayout.Layout(new Rectangle(x, stickyHeaderHeightDifference, width, height));

            if (_highlightsItemsSource != null && _highlightsItemsSource.Any())
            {
                _placeholder.IsVisible = false;
                // Shrinking the placeholder to an empty rectangle keeps it off the list, and the
                // list stops short of the bottom safe area.
                _placeholder.Layout(GetBounds(0, 0, 0, 0));
                _list.Layout(GetBounds(0, 0, width, height - SafeArea.Bottom));
            }
            else
            {
                // Null or empty items show the placeholder across the whole area.
                _placeholder.IsVisible = true;
                _placeholder.Layout(GetBounds(0, 0, width, height));
            }
        }
    }
}
