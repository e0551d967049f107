/*
 * A bordered text entry with an optional search icon, drawn on the inherited canvas. The base
 * title label is removed, so the entry is the only child besides the canvas; Text, TextChanged and
 * Placeholder pass straight through to it. Draw outlines the view and paints the icon on the
 * trailing side. OnGoodLayout sizes the view from the entry's height and the icon, and places the
 * entry so it leaves room for the icon.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using System;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using SkiaSharp.Views.Forms;
using VelbeVik.SubViews.Base;
using Xamarin.Forms;

namespace VelbeVik.Controls.ControlsBase
{
    public class SearchEntry : TileButtonBase2
    {
        private readonly ExtendedEntry _entry;

        private readonly ImageProxy _icon;
        
        public SearchEntry()
        {
            // Removes the title label added by the base constructor; the canvas stays because
            // IsDrawable is true.
            ClearAllViews();

            _entry = new ExtendedEntry
            {
                HasBorder = false,
                BackgroundColor = Color.Transparent,
                Keyboard = Keyboard.Text,
                PlaceholderColor = Colors.GrayTextColor()
            };
            _icon = SvgImageProvider.SearchIconSource;
            
            // add children
            Children.Add(_entry);
        }
        
        public string Text
        {
            get => _entry.Text; 
            set => _entry.Text = value;
        }
        
        public event EventHandler<TextChangedEventArgs> TextChanged
        {
            add => _entry.TextChanged += value;
            remove => _entry.TextChanged -= value;
        }

        protected override bool IsDrawable => true;

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            // Each edge is a 1-pixel stroke. The right and bottom edges use Right - 1 and Bottom -
            // 1 because the integer rect's right and bottom lie just outside the surface.
            var guiRect = e.Info.Rect;
            e.Surface.Canvas.DrawLine(
                new SKPoint(guiRect.Left, guiRect.Top),
                new SKPoint(guiRect.Right- 1, guiRect.Top),
                Colors.BorderColor().ToSKColor().ToPaint(SKPaintStyle.Stroke, 1));
            
            e.Surface.Canvas.DrawLine(
                new SKPoint(guiRect.Right-1, guiRect.Top),
                new SKPoint(guiRect.Right-1, guiRect.Bottom-1),
                Colors.BorderColor().ToSKColor().ToPaint(SKPaintStyle.Stroke, 1));
            
            e.Surface.Canvas.DrawLine(
                new SKPoint(guiRect.Right-1, guiRect.Bottom-1),
                new SKPoint(guiRect.Left, guiRect.Bottom-1),
                Colors.BorderColor().ToSKColor().ToPaint(SKPaintStyle.Stroke, 1));
            
            e.Surface.Canvas.DrawLine(
                new SKPoint(guiRect.Left, guiRect.Bottom-1),
                new SKPoint(guiRect.Left, guiRect.Top),
                Colors.BorderColor().ToSKColor().ToPaint(SKPaintStyle.Stroke, 1));

            if (IsIconVisible)
            {
                var iconSize = _icon.ImageSize;
                // The icon sits StandardSpace from the right edge, or StandardSpace from the left
                // in right-to-left mode, and is centred vertically. These positions use the view's
                // Width and Height, not the surface rect.
                var iconX = (float) (Width - (iconSize.Width + AppConstants.StandardSpace));
                if (AppConstants.IsRightToLeft)
                {
                    iconX = AppConstants.StandardSpace;
                }

                _icon.DrawIcon(e.Surface.Canvas, true, new SKPoint(iconX, (float) (Height - iconSize.Height) / 2));
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var request = _entry.Measure(width, height);
            // When the icon is shown, its height plus StandardSpace above and below sets a minimum
            // height.
            float iconSize = IsIconVisible ? (_icon.ImageSize.Height + 2 * AppConstants.StandardSpace) : 0;
            var desiredHeight = Math.Max(request.Request.Height, iconSize);
            if (shouldLayout)
            {
                // With the icon, the entry ends StandardSpace before it and the icon sits
                // StandardSpace from the edge, which takes 3 × StandardSpace plus the icon width
                // after the left inset. Without the icon, the entry simply ends StandardSpace from
                // the right.
                float rightMargin = IsIconVisible ? AppConstants.StandardSpace * 3 + _icon.ImageSize.Width : AppConstants.StandardSpace * 2;
                // The entry is centred vertically within the offered height.
                _entry.Layout(GetBounds(AppConstants.StandardSpace, (height - request.Request.Height)/2, width - rightMargin, request.Request.Height));
            }
            // The returned width is 90% of the offered width on phones and a third elsewhere, for
            // example 400 of 1200. Two units are added to the desired height.
            return new Size(Device.Idiom == TargetIdiom.Phone ? 0.9 * width : 0.3333333333333333 * width, desiredHeight + 2);
        }

        /// <summary>
        /// A plain auto-property: changing it triggers neither layout nor redraw.
        /// </summary>
        public bool IsIconVisible { get; set; } = true;

        public string Placeholder
        {
            get => _entry?.Placeholder;
            set
            {
                if (_entry != null)
                {
                    _entry.Placeholder = value;
                }
            }
        }
    }
}
