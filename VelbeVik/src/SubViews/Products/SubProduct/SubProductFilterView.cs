/*
 * Page for the sub-product filter: a progress bar above a header and the attribute section, both
 * hidden until the first sub-product result arrives. The view model's loading events turn the
 * progress bar on, and their completion events turn it off, each on the main thread. SafeArea is
 * copied to the sections before every layout pass.
 */
namespace VelbeVik.SubViews.Products.SubProduct
{
    using System;
    using VelbeVik.Base.GenericView;
    using VelbeVik.Controls.Buttons;
    using VelbeVik.SubViews.Base;
    using Xamarin.Forms;

    public class SubProductFilterView : SafeAreaViewBase<SubProductFilterViewModel>
    {
        private DashboardProgressBar _progressBar;
        private SubProductFilterHeader _header;
        private SubProductFilterAttribsSection _attribsSection;
        private FullLayout _mainLayout;

        protected override void AddContent()
        {
            _mainLayout = new FullLayout()
            {
                BackgroundColor = Colors.BackgroundColor(),
            };

            // Starts active and visible, so progress shows until the first load completes.
            _progressBar = new DashboardProgressBar()
            {
                HeightRequest = 8d,
                IsUnknown = true,
                IsActive = true,
            };
            _mainLayout.Children.Add(_progressBar);

            _header = new SubProductFilterHeader()
            {
                IsVisible = false
            };
            _mainLayout.Children.Add(_header);

            _attribsSection = new SubProductFilterAttribsSection()
            {
                IsVisible = false
            };
            _mainLayout.Children.Add(_attribsSection);

            Content = _mainLayout;
        }

        /// <summary>
        /// The sections share the page's view model; OnSubProductsChanged and the lambda below are
        /// both attached to SubProductsChanged.
        /// </summary>
        protected override void OnBindingChanged(SubProductFilterViewModel context)
        {
            _header.BindingContext = context;
            _attribsSection.BindingContext = context;

            _progressBar.InitAnimation();

            context.SubProductsChanged += OnSubProductsChanged;

            context.AttribValuesLoading += (s, a) => { EnableActivityIndicator(); };
            context.AttribValuesChanged += (s, e) => { DisableActivityIndicator(); };

            context.SubProductsChanging += (s, a) => { EnableActivityIndicator(); };
            context.SubProductsChanged += (s, e) => { DisableActivityIndicator(); };
        }

        /// <summary>
        /// Reveals the content after the first result: with no products the header is removed from
        /// the layout, otherwise it is shown.
        /// </summary>
        private void OnSubProductsChanged(object sender, EventArgs e)
        {
            if (!(BindingContext is SubProductFilterViewModel context))
            {
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                _attribsSection.IsVisible = true;

                if (context.NoProducts)
                {
                    _mainLayout.Children.Remove(_header);
                    return;
                }

                _header.IsVisible = true;
            });

            // Unsubscribing here makes this a one-time reveal; later results only toggle the
            // progress bar.
            context.SubProductsChanged -= OnSubProductsChanged;
        }

        private void DisableActivityIndicator()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _progressBar.IsActive = false;
                _progressBar.IsVisible = false;
            });
        }

        private void EnableActivityIndicator()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _progressBar.IsActive = true;
                _progressBar.IsVisible = true;
            });
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Copied before the base layout so the sections compute their margins from the current
            // insets during this pass.
            _header.SafeArea = SafeArea;
            _attribsSection.SafeArea = SafeArea;

            base.LayoutChildren(x, y, width, height);
        }
    }
}
