/*
 * Shows the case studies of a bound BaseProductViewModel as a single-line list section, and hides
 * and collapses to zero height when there are none.
 */
using System.Linq;
using VelbeVik.Services.Language;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products
{
    public class CaseStudiesSection : SingleLineListSection
    {
        public CaseStudiesSection()
        {
            Title = "DocumentCategory_CaseStudies".Localize();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var context = BindingContext as BaseProductViewModel;
            if (context == null)
            {
                return;
            }

            Items = context.CaseStudies;
            // Visibility follows whether any case study exists; a null list counts as none.
            IsVisible = Items?.Any() ?? false;

            MakeDirty();
            // A re-layout is forced only after a layout has already run.
            if (PerformedLayout)
            {
                ForceLayout();
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            if (Items == null || !Items.Any())
            {
                return new Size(width, 0);
            }
            var size = base.OnGoodLayout(width, height, shouldLayout, measureConstraint);
            return new Size(width, size.Height);
        }
    }
}
