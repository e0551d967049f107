/*
 * Button-based container that turns a ShowMorePopOutContext's menu items into one
 * ShowMoreContextMenuButton each and stacks them vertically.
 */
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Controls.Buttons;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
using MeasureConstraint = VelbeVik.Utilities.Layout.MeasureConstraint;

namespace VelbeVik.Controls.PopoutMenu.Views
{
    /// <summary>
    /// ShowMore context menu popout
    /// </summary>
    public class ShowMorePopOutMenu : EmptyTileButton
    {
        private readonly List<ShowMoreContextMenuButton> _items = new List<ShowMoreContextMenuButton>();

        protected override void OnBindingContextChanged()
        {
            var viewmodel = BindingContext as ShowMorePopOutContext;
            // Other context types are ignored and leave the current buttons in place.
            if (viewmodel == null)
                return;

            // Each binding change replaces the earlier buttons, and a null
            // MenuItems would throw here.
            foreach (var old in _items)
                Children.Remove(old);
            _items.Clear();

            foreach (var item in viewmodel.MenuItems)
            {
                // Each button's automation id ends with its item's Name, and the item becomes its
                // binding context.
                var control = new ShowMoreContextMenuButton
                {
                    AutomationId = $"ShowMoreContextMenuButton_{item.Name}",
                    BindingContext = item
                };
                _items.Add(control);
                Children.Add(control);
            }

            if (_items.Any())
            {
                // Only the final button drops its separator, so no line follows the list.
                _items.Last().HasSeparator = false;
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var yTemp = 0d;
            var maxWidth = 0d;

            foreach (var item in _items)
            {
                // Each button is measured against the full width and height, then laid out across
                // the full width under the previous one.
                var response = item.Measure(width, height, SafeArea);
                var measure = response.Request;
                item.Layout(new Rectangle(0, yTemp, width, measure.Height), SafeArea);

                maxWidth = System.Math.Max(maxWidth, measure.Width);
                yTemp += measure.Height;
            }

            // Width is the widest request and height is the sum; e.g. three buttons 44 high give
            // 132.
            return new Size(maxWidth, yTemp);
        }
    }
}
