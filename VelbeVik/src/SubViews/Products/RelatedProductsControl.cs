/*
 * Builds a row of buttons from the SubItems of the bound BaseProductViewModel's Element,
 * rebuilding it each time the binding context changes. A tap runs ProductSelectedCommand with the
 * tapped element. SelectItem then bolds the button whose element matches. GoodMeasure reports the
 * height the strip needs, and zero when it has no buttons.
 */
using System.Linq;
using VelbeVik.Base;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products
{
    /// <summary>
    /// Strip of the related products: one button for each sub-item of the bound product's element.
    /// A tap runs ProductSelectedCommand with that element; the selected one is shown in bold.
    /// </summary>
    public class RelatedProductsControl : StackLayout, IDynamicMeasure
    {
        public RelatedProductsControl()
        {
            BackgroundColor = Colors.RelatedProductsBackgroundColor();
            Spacing = AppConstants.StandardSpace;
            Padding = new Thickness(AppConstants.ContentMargin, AppConstants.StandardSpace);
        }

        public DelegateCommand ProductSelectedCommand { get; set; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // The old buttons are removed first, so a context without sub-items, or with no view
            // model, leaves an empty strip and not the previous product's buttons.
            Children.Clear();
            var items = (BindingContext as BaseProductViewModel)?.Element?.SubItems;
            if (items == null)
            {
                return;
            }

            foreach (var item in items)
            {
                // CommandParameter is not used by a Command here: it only stores the element so
                // SelectItem can find this button later.
                var button = new Button { Text = item.Title, CommandParameter = item, BackgroundColor = Color.Transparent };
                // The command is read when the button is tapped, so ProductSelectedCommand may be
                // set after the buttons are built, and a null command makes the tap do nothing.
                button.Clicked += (s, e) => ProductSelectedCommand?.Execute(item);
                Children.Add(button);
            }
        }

        public void SelectItem(NavigationElement item)
        {
            foreach (var button in Children.OfType<Button>())
            {
                // CommandParameter is typed object, so this is a reference comparison: only the
                // same element instance that built the button makes it bold. An element that
                // matches no button leaves every button in regular weight.
                button.FontAttributes = button.CommandParameter == item ? FontAttributes.Bold : FontAttributes.None;
            }
        }

        public void RecycleControl()
        {
            InvalidateMeasure();
        }

        public Size GoodMeasure(double width, double height, MeasureConstraint measureConstraint = MeasureConstraint.Width)
        {
            // With no children the height is 0, so the padding does not show as an empty band.
            // Otherwise the height is what the layout asks for at the given width, and the width
            // is passed back unchanged.
            return new Size(width, Children.Count == 0 ? 0 : Measure(width, height).Request.Height);
        }
    }
}
