/*
 * Base for dashboard event lists: a header title, up to DisplayElements event buttons built from
 * the bound items, a MoreElements button naming how many more exist, and a line under the last
 * button. Binding a sequence of IGenericEventViewItem rebuilds the buttons under a lock and shows
 * the stack if any were made. Layout hides the stack and returns zero size when no buttons exist.
 * Derived classes must assign MoreElements before items are bound, because CreateElements writes
 * its text and layout measures it.
 */
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.Events;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

// ReSharper disable once CheckNamespace
namespace VelbeVik.Controls.Dashboard
{
    public abstract class GenericEventStack : TileButtonBase2
    {
        private readonly List<DashboardGenericEventButton> _buttons;
        /// <summary>
        /// Y of the last button's bottom edge, recorded by layout and used to draw the bottom line.
        /// </summary>
        private double _bottomLineY;
        /// <summary>
        /// Serializes removing and recreating buttons when binding contexts change.
        /// </summary>
        private readonly object _sync = new object();

        protected GenericEventStack(string title)
        {
            Text = title;
            _buttons = new List<DashboardGenericEventButton>();
            TitleLabel.FontStyle = FontStyleProvider.FSHeader;
        }

        public GoToButton MoreElements { get; set; }

        /// <summary>
        /// Maximum number of buttons shown. At the default 0 no buttons are made, the show-more
        /// text counts every item, and layout hides the stack.
        /// </summary>
        public int DisplayElements { get; set; }

        protected override bool IsDrawable => true;

        protected override void OnBindingContextChanged()
        {
            // Any other context leaves the current buttons as they are.
            if (!(BindingContext is IEnumerable<IGenericEventViewItem> items))
            {
                return;
            }

            lock (_sync)
            {
                RemoveElementsIfExist();
                CreateElements(items);
                if (_buttons.Any())
                {
                    IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Appends to _buttons and Children without clearing, so callers clear first, as
        /// OnBindingContextChanged does.
        /// </summary>
        public virtual void CreateElements(IEnumerable<IGenericEventViewItem> items)
        {
            int i = 0;
            var list = items.ToList();
            foreach (var item in list)
            {
                if (i == DisplayElements)
                {
                    break;
                }
                DashboardGenericEventButton b = new DashboardGenericEventButton { BindingContext = item };
                _buttons.Add(b);
                Children.Add(b);
                i++;
            }

            // The button text is only set when items overflow, and it is cleared otherwise.
            // Example: 7 items with 3 shown gives "(4)".
            if (list.Count > DisplayElements)
            {
                MoreElements.Text = $"{"Show_More".Localize().ToUpper()} ({list.Count - DisplayElements})";
            }
            else
            {
                MoreElements.Text = string.Empty;
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // An empty stack hides itself; binding items with buttons sets it visible again.
            if (!_buttons.Any())
            {
                IsVisible = false;
                return Size.Zero;
            }

            // Content is inset by the margins; the title gets 2 StandardSpace above it and
            // StandardSpace below it.
            var top = Margin.Top + 2 * AppConstants.StandardSpace;
            var w = width - Margin.Left - Margin.Right;

            var textMeasure = TitleLabel.MeasureText(w);
            TitleLabel.Layout(GetBounds(Margin.Left, top, textMeasure.Width, textMeasure.Height));
            top += textMeasure.Height + AppConstants.StandardSpace;

            foreach (var button in _buttons)
            {
                var request = button.Measure(w, height).Request;

                button.Layout(GetBounds(Margin.Left, top, request.Width, request.Height));

                top += request.Height;
            }

            _bottomLineY = top;

            // An empty MoreElements text means no overflow, so the button gets zero bounds.
            if (string.IsNullOrEmpty(MoreElements.Text))
            {
                MoreElements.Layout(GetBounds(0, 0, 0, 0));
                // Heights are truncated and then increased by one, so 120.6 becomes 121 and 120
                // becomes 121.
                return new Size(w, Math.Truncate(top + Margin.Bottom) + 1);
            }

            var size = MoreElements.Measure(w, double.PositiveInfinity).Request;

            top += 2 * AppConstants.StandardSpace;

            MoreElements.Layout(GetBounds(Margin.Left, top, size.Width, size.Height));

            top += size.Height + 2 * AppConstants.StandardSpace;

            return new Size(w, Math.Truncate(top + Margin.Bottom) + 1);
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            // Nothing is drawn once layout has hidden the stack; the line spans the surface width
            // inside the margins, with half-pixel offsets on both coordinates.
            if (IsVisible)
            {
                var y = ScaleDimension(_bottomLineY);
                e.Surface.Canvas.DrawLine(new SKPoint((float)(Margin.Left + 0.5), (float)(y - 0.5)),
                    new SKPoint((float)(e.Info.Width - 0.5 - Margin.Right), (float)(y - 0.5)), Colors.BorderColor().ToSKColor().ToPaint());
            }
        }

        private void RemoveElementsIfExist()
        {
            // Only event buttons are removed; the title and MoreElements stay in Children.
            Children.Where(c => c is DashboardGenericEventButton).ToList().ForEach(e => Children.Remove(e));
            _buttons.Clear();
        }
    }
}
