/*
 * Renders one row of a context menu: a bold title, a background that reacts to hover and press,
 * and an optional separator inset along the bottom edge. Binding to a ShowMoreContextMenuItem sets
 * the text, Command and CommandParameter. A click resolves the popup manager and closes the
 * notification. The layout height is at least AppConstants.MenuItemHeight.
 */
using System;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;

namespace VelbeVik.Controls.Buttons
{
    public class ShowMoreContextMenuButton : TileButton2
    {
        private bool _hasSeparator;

        /// <summary>
        /// The setter marks the control dirty so the separator change shows on the next draw.
        /// </summary>
        public bool HasSeparator
        {
            get { return _hasSeparator; }
            set
            {
                _hasSeparator = value;
                MakeDirty();
            }
        }

        public ShowMoreContextMenuButton()
        {
            // The readonly _margin is declared further down but can still be assigned here in the
            // constructor.
            _margin = 1.5 * AppConstants.StandardSpace;
            BackgroundColor = Colors.SideListBackgroundColor();
            HasSeparator = true;
            TitleLabel.Bold = true;
            TitleLabel.FontStyle = FontStyleProvider.FSContextMenuItem;
            TitleLabel.Ellipsis = Other.EllipsisMode.MultiLineClip;
            Kind = TileButtonStyle.SimpleHover;
            this.Clicked += OnClicked;
        }

        private void OnClicked(object sender, EventArgs eventArgs)
        {
            // The popup manager is resolved on each click rather than kept in a field.
            var popup = Resolver.Resolve<IPopupManager>();
            popup.CloseNotification();
        }

        protected override void OnBindingContextChanged()
        {
            var item = BindingContext as ShowMoreContextMenuItem;
            // Other context types leave the text and command as they were.
            if (item == null)
                return;

            TitleLabel.Text = item.Name;
            Command = item.Command;
            CommandParameter = item.CommandParameter;
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            // There is no disabled state here: pressed wins over hovered, which wins over the
            // background color.
            e.Surface.Canvas.Clear(
                IsPressed
                    ? Colors.SimplePressedColor().ToSKColor()
                    : (IsHovered ? Colors.ShowMoreContextMenuButtonHoverColor().ToSKColor() : BackgroundColor.ToSKColor()));

            if (HasSeparator)
            {
                var bottomY = e.Info.Rect.Bottom;

                var paint =
                    Colors.ShowMoreContextMenuSeparatorColor()
                          .ToSKColor()
                          .ToPaint(SKPaintStyle.StrokeAndFill, 2);

                // The line runs along the bottom edge from Left + margin to Right - margin, both
                // in scaled pixels, with a stroke width of 2.
                e.Surface.Canvas.DrawLine(
                    new SKPoint(
                        e.Info.Rect.Left + ScaleDimension(_margin),
                        e.Info.Rect.Bottom),
                    new SKPoint(
                        e.Info.Rect.Right - ScaleDimension(_margin),
                        bottomY),
                    paint);
            }
        }

        private readonly double _margin;

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            // Calculate my height
            var labelSize = TitleLabel.MeasureText(width - 2.0 * _margin, double.PositiveInfinity);
            // For example, StandardSpace 8 gives a margin of 12, so a label 20 high yields max(44,
            // MenuItemHeight).
            var desiredHeight = Math.Max(2.0 * _margin + labelSize.Height, AppConstants.MenuItemHeight);
            if (shouldLayout)
                TitleLabel.Layout(GetBounds(_margin, (desiredHeight - labelSize.Height) / 2.0, labelSize.Width,
                    labelSize.Height));
            // Width hugs the label plus both margins instead of taking the offered width.
            return new Size(labelSize.Width + 2.0 * _margin, desiredHeight);
        }
    }
}
