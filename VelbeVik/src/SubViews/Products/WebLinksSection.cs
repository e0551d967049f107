/*
 * A list section for web links. On binding to a BaseProductViewModel, it takes WebLinks as its
 * Items and shows itself only when there is at least one link. It relayouts only after a first
 * layout has run, and it collapses to zero height when empty.
 */
using VelbeVik.Services.Language;
using VelbeVik.Utilities.Layout;
using System.Linq;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products
{
    public class WebLinksSection : SingleLineListSection
    {
        public WebLinksSection()
        {
            Title = "WebLinks_Section_Title".Localize();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (!(BindingContext is BaseProductViewModel viewModel))
            {
                return;
            }

            // The setter rebuilds the rows; the visibility line after it overrides the setter's
            // forced visibility.
            Items = viewModel.WebLinks;

            IsVisible = Items?.Any() ?? false;
            MakeDirty();

            if (PerformedLayout)
            {
                ForceLayout();
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            if (Items == null || !Items.Any())
            {
                // A null or empty list collapses the section, so its title takes no space either.
                return new Size(width, 0);
            }
            var showLabelSize = base.OnGoodLayout(width, height, shouldLayout, measureConstraint);
            var yPos = showLabelSize.Height;

            return new Size(width, yPos );
        }
    }
}
