/*
 * A view that lays a localized title bar over a list of comment cells. AddContent builds an
 * absolute layout holding the list and the title. OnBindingContextChanged points the list at the
 * view model's ViewItems. LayoutChildren measures the title first and places the list directly
 * below it, so the title height decides where the list starts.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Controls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products.SubProduct
{
    /// <summary>
    ///     A Listview to display comments of subproducts
    /// </summary>
    public class SubProductCommentsListView : SafeAreaViewBase<SubProductCommentsListViewModel>
    {
        private SimpleAbsolute _layout;

        private PositionListView _list;

        private ProductTitleBar _title;

        protected override void AddContent()
        {
            base.AddContent();

            _layout = new SimpleAbsolute();
            Content = _layout;

            // With RecycleElement, cell instances are reused for other rows while scrolling, so
            // SubProductDetailCommentCell must refill itself on every binding context change.
            _list = new PositionListView(ListViewCachingStrategy.RecycleElement)
            {
                SeparatorVisibility    = SeparatorVisibility.None,
                SeparatorColor         = Color.Transparent,
                HasUnevenRows          = true,
                IsVisible              = true,
                ItemTemplate           = new DataTemplate(typeof(SubProductDetailCommentCell)),
            };

            _layout.Children.Add(_list);

            _title = new ProductTitleBar()
            {
                Margin = () => AppConstants.ContentMargin,
                TopSpacing = () => AppConstants.ContentMargin,
                Text = "CommentsSection_UserComments".Localize()
            };
            _layout.Children.Add(_title);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var viewModel = BindingContext as SubProductCommentsListViewModel;
            if (viewModel == null)
            {
                return;
            }

            // The list reads ViewItems only here. ViewItems is a plain Collection behind an
            // auto-property, so replacing it or adding to it later is not seen until the binding
            // context changes again.
            _list.ItemsSource = viewModel.ViewItems;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _layout.Layout(new Rectangle(x, y, width, height));

            var size = _title.Measure(width, height).Request;
            _title.Layout(GetBounds(0, 0, size.Width, size.Height));

            // For example, with width 400, margin 16 and a title 50 high, the list starts at x 16,
            // y 50, gets width 384 and takes the remaining height minus 50.
            _list.Layout(GetBounds(AppConstants.ContentMargin, size.Height, width - AppConstants.ContentMargin, height - size.Height));
        }
    }
}
