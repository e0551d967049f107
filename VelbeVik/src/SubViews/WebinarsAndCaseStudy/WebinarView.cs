/*
 * Hosts a single `WebinarContainer` as the page content and passes the `WebinarViewModel` binding
 * context on to it. Every layout pass gives the container the full rectangle before the base
 * layout runs. `OnSizeAllocated` only keeps track of the last width and safe area it has seen.
 */
namespace VelbeVik.SubViews.WebinarsAndCaseStudy
{
    using System;
    using VelbeVik.Base.GenericView;
    using VelbeVik.Controls.WebinarsAndCaseStudy;
    using Utilities;
    using Xamarin.Forms;

    public class WebinarView : BindableContextBase<WebinarViewModel>
    {
        private WebinarContainer _container;
        private double _previousWidth;
        private SafeArea _lastSafeArea = SafeArea.Empty;

        protected override void AddContent()
        {
            BackgroundColor = Colors.BackgroundColor();
            _container = new WebinarContainer();
            Content = _container;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // `&&` binds tighter than `||`: it returns when the width moved by less than 1 with an
            // equal safe area, or when no container exists yet. For example, a change from 360 to
            // 360.4 with the same insets returns early.
            if (Math.Abs(_previousWidth - width) < 1.0 && AppConstants.Compare(_lastSafeArea, SafeArea) || _container == null)
            {
                return;
            }

            _previousWidth = width;

            _lastSafeArea = SafeArea;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (!(BindingContext is WebinarViewModel context))
            {
                return;
            }

            // `_container` is created in `AddContent`, so this relies on that having run before
            // the first binding.
            _container.BindingContext = context;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The container always covers the whole area given to this view.
            _container.Layout(new Rectangle(x, y, width, height));

            base.LayoutChildren(x, y, width, height);
        }
    }
}
