/*
 * Shows a context's items as a vertical stack of white tile buttons, one per item, each running
 * its item's command. Binding a new ItemsListPopoutContext rebuilds the buttons. Layout stacks
 * them inside a border and reports the widest button's width plus both borders.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;

namespace VelbeVik.Controls.PopoutMenu.Views
{
    public class ButtonListPopout : PopoutMenuBase
    {
        public double BorderWidth { get; set; } = AppConstants.StandardSpace / 4;
        public double ButtonSpacing { get; set; } = 1;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Any other binding context leaves the current buttons in place. Clearing before
            // rebuilding keeps old buttons from piling up. Items must not be null, because foreach
            // over null throws.
            if (!(BindingContext is ItemsListPopoutContext context)) return;
            Children.Clear();
            CreateButtons(context.Items);
        }

        private void CreateButtons(IEnumerable<ContextListItem> items)
        {
            foreach (var listItem in items)
            {
                var tileButton = new Buttons.SlimTextTileButton
                {
                    Text = listItem.Text,
                    Command = listItem.Command,
                    BackgroundColor = AppConstants.ColorWhite,
                    TextColor = AppConstants.ColorBlack
                };
                Children.Add(tileButton);
            }
        }

        protected override Size OnGoodLayout(double width, double height,
            bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var y = BorderWidth;
            var maxWidth = 0.0;
            var marginsSum = BorderWidth * 2;
            foreach (var child in Children)
            {
                // Every child is measured against the full height, not the height left after
                // earlier children.
                var size = child.Measure(width - marginsSum, height).Request;
                if (shouldLayout)
                {
                    child.Layout(new Rectangle(BorderWidth, y, width - marginsSum, size.Height));
                }
                maxWidth = System.Math.Max(maxWidth, size.Width);
                y += size.Height + ButtonSpacing;
            }

            // Worked example with BorderWidth 4 and two buttons 40 high: y goes 4, 45, 86. This
            // step then swaps the last spacing for the bottom border, giving 89 = 4 + 40 + 1 + 40
            // + 4.
            y += BorderWidth - ButtonSpacing;

            return new Size(maxWidth + marginsSum, y);
        }
    }
}
