/*
 * Shows a product install base page: a header, a benefits list titled with the service solutions
 * text, documents, case studies and web links, stacked in that order. Binding copies the view
 * model's service solutions into the benefits section. A width change of at least one unit
 * refreshes the scroll after rotation, and RefreshView recycles reusable tile buttons and re-lays
 * the stack.
 */
using System;
using System.Linq;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.Headers;
using VelbeVik.Controls.SubSections;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.StickyHeader;
using VelbeVik.Utilities;

namespace VelbeVik.SubViews.Products
{
    [ReusableView]
    public class InstallBaseView : BindableContextBase<InstallBaseViewModel>, IStickyHeaderContent
    {
        private double _previousWidth;
        private DocumentsSection _documentsSection;
        private ProductBenefitsSection _benefits;
        private CaseStudiesSection _caseStudiesSection;
        private WebLinksSection _webLinksSection;

        /// <summary>
        /// A breadcrumb path with one entry, the bound element's title.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<string> Path => new[] {
            Context.Element.Title
        };

        public Xamarin.Forms.ScrollView Scroller { get; private set; }

        public Base.BasicDynamicLayout ScrollerStack { get; set; }

        public void RefreshView()
        {
            // Each reusable tile button is recycled before the stack is marked dirty and laid out,
            // so the buttons are measured again.
            foreach (var reusableTileButton in ScrollerStack.Children.OfType<Controls.ControlsBase.IReusableTileButton>())
            {
                reusableTileButton.RecycleControl();
            }

            ScrollerStack.MakeDirty();
            ForceLayout();
        }

        protected override void AddContent()
        {
            ScrollerStackBase.Children.Add(new TextImageProductHeader()
            {
                Margin = new Xamarin.Forms.Thickness(0, 0, 0, AppConstants.ContentMargin)
            });

            _benefits = new ProductBenefitsSection(false)
            {
                Title = "ServiceSolutions_Section_Title".Localize()
            };
            ScrollerStackBase.Children.Add(_benefits);

            _documentsSection = new DocumentsSection();
            ScrollerStackBase.Children.Add(_documentsSection);

            _caseStudiesSection = new CaseStudiesSection();
            ScrollerStackBase.Children.Add(_caseStudiesSection);

            _webLinksSection = new WebLinksSection();
            ScrollerStackBase.Children.Add(_webLinksSection);

            // Scroller and ScrollerStack are set only after AddContent has filled the stack.
            Scroller = ScrollerBase;
            ScrollerStack = ScrollerStackBase;
        }

        protected override void OnBindingChanged(InstallBaseViewModel context)
        {
            // The benefits section renders without its own margins.
            _benefits.HasMargins = false;
            // ServiceSolutions stays null when the element has no application details, so the
            // items are then left null.
            _benefits.Items = context.ServiceSolutions?.ToList();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Changes under one unit are ignored, for example 768 to 768.4, while 768 to 1024 is
            // stored and triggers a refresh. The stored width starts at 0, so the first allocation
            // of width 1 or more refreshes too.
            if (Math.Abs(_previousWidth - width) < 1.0)
            {
                return;
            }

            _previousWidth = width;
            RefreshScrollAfterRotation();
        }
    }
}
