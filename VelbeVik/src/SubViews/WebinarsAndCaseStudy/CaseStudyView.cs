/*
 * Hosts a single CaseStudyContainer as the page content and fills the whole page with it. The view
 * model it receives as binding context is forwarded to the container. Size changes are remembered
 * as the last width and safe area.
 */
using System;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.WebinarsAndCaseStudy;
using VelbeVik.Utilities;
using Xamarin.Forms;

namespace VelbeVik.SubViews.WebinarsAndCaseStudy
{
    public class CaseStudyView : BindableContextBase<CaseStudyViewModel>
    {
        private SafeArea _lastSafeArea = SafeArea.Empty;
        private VelbeVik.Controls.WebinarsAndCaseStudy.CaseStudyContainer _container;
        private double _previousWidth;

        protected override void AddContent()
        {
            BackgroundColor = Colors.BackgroundColor();
            _container = new CaseStudyContainer();
            Content = _container;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Because && binds tighter than ||, the method returns when the container is null, or
            // when the width changed by less than 1 and the safe area compares equal. Otherwise
            // the new width and safe area are recorded.
            if (Math.Abs(_previousWidth - width) < 1.0 &&
                AppConstants.Compare(_lastSafeArea, SafeArea) ||
                _container == null)
            {
                return;
            }

            _previousWidth = width;
            _lastSafeArea = SafeArea;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Other context types are ignored, so the container keeps its previous view model.
            var viewModel = BindingContext as CaseStudyViewModel;
            if (viewModel == null)
            {
                return;
            }

            _container.BindingContext = viewModel;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The container is given the full area before the base layout runs.
            _container.Layout(new Rectangle(x, y, width, height));
            base.LayoutChildren(x, y, width, height);
        }
    }
}
