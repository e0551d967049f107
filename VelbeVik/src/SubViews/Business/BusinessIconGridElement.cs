/*
 * Paints an icon and stacks text labels below it, or beside it when DrawTextRight is set. Binding
 * a BusinessGridElementModel stores the icon and creates one selectable label per text item. The
 * label's font depends on its highlight and bold flags, and its color on its red flag. Draw paints
 * the icon straight onto the canvas at the top, and layout places the labels using the icon's
 * size, so both need an icon from a binding before they run.
 */
using System.Collections.Generic;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Business
{
    public class BusinessIconGridElement : TileButtonBase2
    {
        /// <summary>
        /// Set by binding. Draw paints it, and layout reads its ImageSize to offset and size the
        /// labels.
        /// </summary>
        private ImageProxy _icon;
        private readonly IList<ExtendedLabel> _labels;

        public BusinessIconGridElement()
        {
            _labels = new List<ExtendedLabel>();
        }

        protected override bool IsDrawable
        {
            get { return true; }
        }

        public bool DrawTextRight { get; set; }

        protected override void OnBindingContextChanged()
        {
            if (BindingContext is BusinessGridElementModel businessGridElementModel)
            {
                _icon = businessGridElementModel.Icon;
                foreach (var item in businessGridElementModel.Labels)
                {
                    // Highlight takes priority over bold: an item with both flags gets the
                    // highlighted style.
                    var label = new ExtendedLabel
                    {
                        Text = item.Text,
                        IsSelectable = true,
                        FontStyle = item.IsHighlighted
                            ? FontStyleProvider.FSOurBusinessHighligted
                            : item.IsBold
                                ? FontStyleProvider.FSOurBusinessStandardSubtitleBold
                                : FontStyleProvider.FSOurBusinessStandardSubtitle,
                        TextColor = item.IsRed ? Colors.RedTextColor() : Colors.BaseTextColor(),
                    };
                    Children.Add(label);
                    _labels.Add(label);
                }
            }
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            if (e.Info.Rect != SKRectI.Empty)
            {
                // Under right-to-left, an x of Width minus the icon width puts the icon flush
                // right; otherwise it sits at x 0.
                _icon.DrawIcon(e.Surface.Canvas,
                    true,
                    new SKPoint(IsRightToLeft ? (float)Width - _icon.ImageSize.Width : 0, 0));
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            double xLeft = 0;
            double yTop = 0;
            if (DrawTextRight)
            {
                // In beside mode, labels start one icon height plus a standard space to the right.
                // Otherwise they start that far down.
                xLeft = _icon.ImageSize.Height + AppConstants.StandardSpace;
            }
            else
            {
                yTop = _icon.ImageSize.Height + AppConstants.StandardSpace;
            }

            foreach (var label in _labels)
            {
                // Wrap width is width minus the icon width plus a standard space in beside mode,
                // or a fixed 2.5 × icon width below the icon. Example: a 40-wide icon wraps labels
                // at 100 in below mode. The height limit is the height less the icon height.
                var size = label.MeasureText(DrawTextRight ? width - _icon.ImageSize.Width 
                    + AppConstants.StandardSpace : _icon.ImageSize.Width * 2.5, height - _icon.ImageSize.Height);
                label.Layout(GetBounds(xLeft, yTop, size.Width, size.Height));
                // Labels stack with a gap of 0.2 × standard space, so yTop ends one gap past the
                // last label.
                yTop += AppConstants.StandardSpace * 0.2 + size.Height;
            }

            // Below mode reports 2.5 × icon width by the stacked height of icon and labels. Beside
            // mode reports the full width and the icon's height, whatever the label height.
            return new Size(DrawTextRight ? width : _icon.ImageSize.Width*2.5, 
                DrawTextRight ? _icon.ImageSize.Height : yTop);
        }
    }
}
