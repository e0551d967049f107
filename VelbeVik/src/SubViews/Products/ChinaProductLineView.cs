/*
 * Shows the sub-items of a ChinaProductLineViewModel in a recycling list with uneven rows that
 * fills the page. Cells record the element they open in the list's ScrollPositionItem. When the
 * view model raises UpdateScrollPosition, the list scrolls back to that element.
 */
using System.Collections.Generic;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls;
using VelbeVik.Controls.Cells;
using VelbeVik.Controls.Headers;
using VelbeVik.Services.Navigation;
using VelbeVik.SubViews.Base;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products
{
    public class ChinaProductLineView : BindableContextBaseCustom<ChinaProductLineViewModel>
    {
        private FullLayout _fullLayout;
        private PositionListView _productList;

        protected override void AddContent()
        {
            _fullLayout = new FullLayout();
            Content = _fullLayout;

            _productList = new PositionListView(ListViewCachingStrategy.RecycleElement)
            {
                IsGroupingEnabled = false,
                HasUnevenRows = true,
                ItemTemplate = new DataTemplate(typeof(ChinaProductLineViewCell)),
                Header = new DummyHeader(),
                Footer = new DummyHeader(),
                SeparatorColor = Colors.GrayLight
            };
            _fullLayout.Children.Add(_productList);
        }

        protected override void OnBindingChanged(ChinaProductLineViewModel context)
        {
            if (context == null)
            {
                return;
            }

            context.UpdateScrollPosition += ScrollPositionHandler;

            _productList.ItemsSource = context.SubItems;
        }

        private void ScrollPositionHandler(object sender, int e)
        {
            // Scrolls only when a cell has recorded a NavigationElement, without animation and
            // with that item centred.
            if (_productList?.ScrollPositionItem is NavigationElement)
            {
                _productList.ScrollTo(_productList.ScrollPositionItem, ScrollToPosition.Center, false);
            }
        }

        /// <summary>
        /// The path is a single entry holding the bound view model's Title.
        /// </summary>
        public override IEnumerable<string> Path => new[] { ((ChinaProductLineViewModel) BindingContext).Title };
    }
}
