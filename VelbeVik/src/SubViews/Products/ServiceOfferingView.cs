/*
 * Shows a service offering page. AddContent adds a text-and-image header and a related-products
 * control once. Picking a related product runs the view model's ShowProductCommand. When the view
 * model raises ProductContextChanged, the view builds a product header and the detail sections
 * below the related products, but only the first time. Each time, it rebinds those sections to the
 * new product context and scrolls to the related-products control. On first creation the scroll
 * waits for the scroll view's ContentSize to change; on later changes it recycles the tiles and
 * scrolls right away.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Services;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products
{
    [ReusableView]
    public class ServiceOfferingView : BindableContextBase<ServiceOfferingViewModel>, StickyHeader.IStickyHeaderContent
    {
        /// <summary>
        /// Width seen by the last size allocation; changes of less than one unit are ignored.
        /// </summary>
        double _previousWidth;
        RelatedProductsControl _relatedProductsControl;

        /// <summary>
        /// The path has a single segment: the bound element's title.
        /// </summary>
        public override IEnumerable<string> Path => new[] { Context.Element.Title };

        public ScrollView Scroller { get; private set; }

        public Base.BasicDynamicLayout ScrollerStack { get; set; }

        /// <summary>
        /// Order matters: the header goes in first and the related-products control second, so the
        /// product sections that OnProductContextChanged appends later sit below the related
        /// products.
        /// </summary>
        protected override void AddContent()
        {
            ScrollerStackBase.Children.Add(new Controls.Headers.TextImageProductHeader
            {
                Margin = new Thickness(0, 0, 0, AppConstants.ContentMargin)
            });

            _relatedProductsControl = new RelatedProductsControl
            {
                ProductSelectedCommand = new DelegateCommand(OnServiceSelected)
            };

            // Exposes the base scroll view and stack through public properties for use outside
            // this class.
            Scroller = ScrollerBase;
            ScrollerStack = ScrollerStackBase;
            ScrollerStackBase.Children.Add(_relatedProductsControl);
        }

        void OnServiceSelected(object obj)
        {
            // A parameter that is not a NavigationElement is ignored.
            if (!(obj is NavigationElement element))
            {
                return;
            }

            Context.ShowProductCommand?.Execute(element);
        }

        IEnumerable<View> _productControls;
        CaseStudiesSection _caseStudiesSection;
        WebLinksSection _webLinksSection;
        protected override void OnBindingChanged(ServiceOfferingViewModel context)
        {
            // Subscribes on every binding change, through the view model's weak event manager.
            context.ProductContextChanged += OnProductContextChanged;

            // Only controls still in the stack are removed.
            if (_productControls != null)
            {
                // Batching makes the removals cause one layout pass instead of one per child.
                ScrollerStackBase.BatchBegin();
                foreach (View view in _productControls)
                {
                    if (ScrollerStackBase.Children.Contains(view))
                    {
                        ScrollerStackBase.Children.Remove(view);
                    }
                }

                ScrollerStackBase.MakeDirty();
                ScrollerStackBase.BatchCommit();

                // Clearing the list makes the next ProductContextChanged create fresh sections.
                _productControls = null;
            }
        }

        private async void OnProductContextChanged(object sender, EventArgs e)
        {
            var viewModel = BindingContext as ServiceOfferingViewModel;
            var productContext = viewModel?.ProductContext as Products.SubProduct.SubProductLinkingViewModel;
            // Only a SubProductLinkingViewModel context is shown; any other context, or null,
            // leaves the page as it is.
            if (viewModel == null || productContext == null)
            {
                return;
            }

            // Stays true when the sections already exist: the content is only rebound, so the view
            // scrolls at once instead of waiting for a size change.
            var shouldPreserveScroll = true;
            ScrollerStackBase.BatchBegin();
            if (_productControls == null)
            {
                var productHeader = new Controls.Headers.ProductHeader();
                ScrollerStackBase.Children.Add(productHeader);

                var productBenefitSection = new Controls.SubSections.ProductBenefitsSection(true)
                {
                    Items = productContext.Element.ContentItem.Features
                                          .ToList(),
                    Title = "ProductPage_FeaturesTitle".Localize()
                };

                var overviewSection = new ProductDetailsSection
                {
                    Features = productBenefitSection,
                    Text = productContext.Element.Description,
                    IsInSales = productContext.IsInSales
                };
                ScrollerStackBase.Children.Add(overviewSection);

                var documentSection = new DocumentsSection();
                ScrollerStackBase.Children.Add(documentSection);

                _caseStudiesSection = new CaseStudiesSection();
                ScrollerStackBase.Children.Add(_caseStudiesSection);

                _webLinksSection = new WebLinksSection();
                ScrollerStackBase.Children.Add(_webLinksSection);

                // These controls are rebound on each change.
                _productControls = new List<View>
                {
                    productHeader,
                    productBenefitSection,
                    overviewSection,
                    documentSection,
                    _caseStudiesSection,
                    _webLinksSection
                };
                // New sections change the content size, so the scroll must wait until the scroll
                // view reports its new ContentSize.
                shouldPreserveScroll = false;
            }

            foreach (View view in _productControls)
            {
                // Every product control gets the same product context, so each section reads its
                // own data from it.
                view.BindingContext = viewModel.ProductContext;
            }

            ScrollerStackBase.MakeDirty();
            ScrollerStackBase.BatchCommit();

            if (shouldPreserveScroll)
            {
                RefreshView();
                await ScrollToRelatedProducts();
            }
            else
            {
                // A one-shot handler: it scrolls once the new content has been measured.
                ScrollerBase.PropertyChanged += ScrollerBaseOnPropertyChanged;
            }
        }

        private async void ScrollerBaseOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (args.PropertyName != ScrollView.ContentSizeProperty.PropertyName)
            {
                return;
            }

            // Unsubscribes first, so only the first ContentSize change triggers a scroll.
            ScrollerBase.PropertyChanged -= ScrollerBaseOnPropertyChanged;

            await ScrollToRelatedProducts();
        }

        async Task ScrollToRelatedProducts()
        {
            // The offset is computed from the control's index in the stack, so it reflects the
            // sections added above it.
            var childIndex = ScrollerStackBase.Children.IndexOf(_relatedProductsControl);
            var offsetOfControl = DynamicLayoutOffsetHelper.GetOffsetToItemAtIndex(ScrollerStackBase, childIndex);
            // Yields briefly before scrolling, after the offset has been read.
            await Task.Delay(1);

            await ScrollerBase.ScrollToAsync(0, offsetOfControl, true);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // For example, going from 320 to 320.4 gives a difference of 0.4 and is skipped, while
            // rotating from 320 to 568 refreshes the scroll position.
            var diff = Math.Abs(_previousWidth - width);
            if (diff < 1)
            {
                return;
            }
            _previousWidth = width;
            RefreshScrollAfterRotation();
        }

        /// <summary>
        /// Recycles every reusable tile in the stack and the related-products control, then marks
        /// the stack dirty and forces a layout so the tiles are redrawn with their new bindings.
        /// </summary>
        public void RefreshView()
        {
            foreach (Controls.ControlsBase.IReusableTileButton button in ScrollerStackBase.Children.OfType<Controls.ControlsBase.IReusableTileButton>())
            {
                button.RecycleControl();
            }
            ScrollerStackBase.MakeDirty();
            _relatedProductsControl.RecycleControl();
            ForceLayout();
        }
    }
}
