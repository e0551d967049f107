/*
 * Page view that hosts one BusinessSingleItemView inside the base class's scroll view and stack,
 * and exposes them as Scroller and ScrollerStack for the sticky header. Binding a
 * BusinessPageViewModel passes its Model on to the single item view.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.SubViews.Base;
using VelbeVik.SubViews.StickyHeader;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Business
{
    public class BusinessPageView : BindableContextBase<BusinessPageViewModel>, IStickyHeaderContent
    {
        private readonly BusinessSingleItemView _businessSingleItemView;

        public BusinessPageView()
        {
            _businessSingleItemView = new BusinessSingleItemView();
            // Points the properties at the base scroller and stack, makes the stack the scroll
            // content and adds the item view to it, so the item view scrolls.
            Scroller = ScrollerBase;
            ScrollerStack = ScrollerStackBase;
            ScrollerBase.Content = ScrollerStackBase;
            ScrollerStackBase.Children.Add(_businessSingleItemView);
        }

        public ScrollView Scroller { get; }

        public BasicDynamicLayout ScrollerStack { get; set; }

        protected override void OnBindingContextChanged()
        {
            if (BindingContext is BusinessPageViewModel model)
            {
                _businessSingleItemView.BindingContext = model.Model;
            }
        }

        public void RefreshView()
        {
            // Clears the child's context. The child gets a model again only when this view's
            // OnBindingContextChanged runs with a BusinessPageViewModel.
            _businessSingleItemView.BindingContext = null;
        }
    }
}
