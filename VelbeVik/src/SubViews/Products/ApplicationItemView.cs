/*
 * Builds a reusable product-line page for an application by adding an application header and
 * feature, document, case-study and web-link sections to the scroll stack. The base view then adds
 * its related-products strip after them. On each binding change the features section is given the
 * application details and the features-visibility flag from the view model.
 */
using VelbeVik.SubViews.Products.Partners;
using VelbeVik.Utilities;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products
{
    [ReusableView]
    public class ApplicationItemView : BaseProductLineView
    {
        ApplicationItemContent _content;
        ApplicationFeaturesSection _features;
        DocumentsSection _documentsSection;
        CaseStudiesSection _caseStudiesSection;
        WebLinksSection _webLinksSection;

        protected override void AddContent()
        {
            _content = new ApplicationItemContent();
            ScrollerStackBase.Children.Add(_content);

            _features = new ApplicationFeaturesSection();
            ScrollerStackBase.Children.Add(_features);

            _documentsSection = new DocumentsSection();
            ScrollerStackBase.Children.Add(_documentsSection);

            _caseStudiesSection = new CaseStudiesSection();
            ScrollerStackBase.Children.Add(_caseStudiesSection);

            _webLinksSection = new WebLinksSection();
            ScrollerStackBase.Children.Add(_webLinksSection);

            // The base call runs last, so the base view's related-products strip is placed below
            // the five application sections in the stack.
            base.AddContent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (!(BindingContext is ProductLineViewModel context))
                return;

            // Only the features section is bound here. A binding context that is not a
            // ProductLineViewModel leaves every section as it was.
            _features.BindingContext = context.Element.ContentItem.ApplicationDetails;
            _features.ShowFeaturesVisible = context.ShowFeaturesVisible;
        }
    }
}
