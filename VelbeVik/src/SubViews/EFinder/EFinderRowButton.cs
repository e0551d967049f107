/*
 * Draws one row of a distributor table. A header row shows localized column captions; a data row
 * is bound to an EFinderDto and has a location icon and a shop button. OnGoodLayout splits the
 * available width into fixed fractions for the icon, title, quantity, last-update and shop
 * columns. It then measures the labels to find the row height and centers each control vertically
 * in that row, and on small screens the date column gets no width. Draw paints the icon and a
 * bottom border with SkiaSharp, and OnBindingContextChanged fills the labels and shop command from
 * the bound item.
 */
using System;
using System.Globalization;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.EFinder;
using VelbeVik.Services.Language;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using static VelbeVik.Controls.BasicControls.TileButton2;
using static VelbeVik.Controls.Other.EllipsisMode;

namespace VelbeVik.SubViews.EFinder
{
    public class EFinderRowButton : TileButtonBase2
    {
        private readonly VelbeVik.Controls.BasicControls.ExtendedLabel _lastUpdateLabel;
        private readonly VelbeVik.Controls.BasicControls.ExtendedLabel _qtyLabel;
        private readonly VelbeVik.Controls.BasicControls.ExtendedLabel _shopLabel;
        private readonly VelbeVik.Controls.BasicControls.TileButton2 _shopButton;
        private readonly ImageProxy _icon;

        /// <summary>
        /// A Qty equal to this value is shown as the localized no-quantity text instead of a
        /// number.
        /// </summary>
        private const int NoQtyPlaceholderNumber = 99999;

        /// <summary>
        /// isHeader picks the variant. Header rows get bold single-line captions and a shop caption
        /// label. Data rows start with empty labels and get a shop button and the location icon, so
        /// exactly one of _shopLabel and _shopButton is set.
        /// </summary>
        public EFinderRowButton(bool isHeader = false)
        {
            this.BackgroundColor = Colors.BackgroundColor();
            if (isHeader)
            {
                this.TitleLabel.Text = "EFinder_Distributor".Localize();
            }

            this.TitleLabel.FontStyle = isHeader ? FontStyleProvider.FSStandardBoldSingleLine : FontStyleProvider.FSMenuSubItem;
            this.TitleLabel.TextColor = Colors.BaseTextColor();
            this.TitleLabel.Ellipsis = isHeader ? VelbeVik.Controls.Other.EllipsisMode.SingleLineEllipsis : VelbeVik.Controls.Other.EllipsisMode.MultiLineEllipsis;
            this.TitleLabel.VerticalTextAlignment = TextAlignment.Center;

            this._lastUpdateLabel = new VelbeVik.Controls.BasicControls.ExtendedLabel
            {
                Text = isHeader ? "EFinder_LastUpdated".Localize() : string.Empty,
                FontStyle = isHeader ? FontStyleProvider.FSStandardBoldSingleLine : FontStyleProvider.FSMenuSubItem,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = VelbeVik.Controls.Other.EllipsisMode.MultiLineEllipsis,
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            this.Children.Add(this._lastUpdateLabel);

            this._qtyLabel = new VelbeVik.Controls.BasicControls.ExtendedLabel
            {
                Text = isHeader ? "EFinder_Quantity".Localize() : string.Empty,
                FontStyle = isHeader ? FontStyleProvider.FSStandardBoldSingleLine : FontStyleProvider.FSMenuSubItem,
                TextColor = Colors.BaseTextColor(),
                Ellipsis = VelbeVik.Controls.Other.EllipsisMode.MultiLineEllipsis,
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            this.Children.Add(this._qtyLabel);

            if (isHeader)
            {
                this._shopLabel = new VelbeVik.Controls.BasicControls.ExtendedLabel()
                {
                    Text = "EFinder_ShopNow".Localize(),
                    FontStyle = FontStyleProvider.FSStandardBoldSingleLine,
                    TextColor = Colors.BaseTextColor(),
                    Ellipsis = VelbeVik.Controls.Other.EllipsisMode.SingleLineEllipsis,
                    HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };

                this.Children.Add(this._shopLabel);
            }
            else
            {
                this._shopButton = new VelbeVik.Controls.BasicControls.TileButton2()
                {
                    Text = "EFinder_Shop".Localize(),
                    TextColor = Colors.SelectedBaseTextColor(),
                    Kind = TileButtonStyle.Engage
                };

                this.Children.Add(this._shopButton);
            }

            if (!isHeader)
            {
                this._icon = VelbeVik.Utilities.Image.SvgImageProvider.UILocation;
            }
        }

        protected override bool IsDrawable => true;

        /// <summary>
        /// Used both to inset the usable width on each side and to place the icon from the left or
        /// right edge; small screens use the narrower StandardSpace.
        /// </summary>
        private static double VerticalMargin => AppConstants.IsSmallScreen ? AppConstants.StandardSpace : AppConstants.ContentMargin;

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var isSmallScreen = AppConstants.IsSmallScreen;
            var spacing = AppConstants.StandardSpace;
            // Example with availableSpace 300 on a small screen: icon 30, quantity 45, date 0,
            // shop 75, and the title gets the rest, 150. On a large screen with an icon: icon 45,
            // title 90, quantity 30, date 60, shop 75.
            var availableSpace = width - (2.0 * VerticalMargin);

            var iconWidth = 0.0d;
            var dateWidth = 0.0d;
            double shopWidth;
            double qtyWidth;
            double titleWidth;
            if (isSmallScreen)
            {
                iconWidth = 0.1 * availableSpace;
                qtyWidth = 0.15 * availableSpace;
                dateWidth = 0.0d;
                shopWidth = 0.25 * availableSpace;
                titleWidth = availableSpace - iconWidth - qtyWidth - dateWidth - shopWidth;
            }
            else
            {
                double iconfactor = 0.15;
                // Only data rows have an icon. A header keeps iconfactor at 0.15, so its title
                // column spans icon plus title width. With availableSpace 300 both variants end
                // the title at 135, and the quantity column starts at the same x in each.
                if (this._icon != null)
                {
                    iconWidth = availableSpace * iconfactor;
                    iconfactor = 0.0;
                }

                titleWidth = (availableSpace * (0.3 + iconfactor));
                qtyWidth = availableSpace * 0.10;
                dateWidth = availableSpace * 0.20;
                shopWidth = availableSpace * 0.25;
            }

            var titleLabelMeasure = this.TitleLabel.MeasureText(titleWidth);
            var qtyLabelMeasure = this._qtyLabel.MeasureText(qtyWidth);
            // On small screens the date label is not measured and is laid out below with zero
            // width and height.
            var lastUpdateMeasure = isSmallScreen ? Size.Zero : this._lastUpdateLabel.MeasureText(dateWidth);
            // The row is at least ButtonSize tall and grows to fit the tallest measured label.
            var rowHeight = Math.Max(AppConstants.ButtonSize, Math.Max(titleLabelMeasure.Height, Math.Max(qtyLabelMeasure.Height, lastUpdateMeasure.Height)));

            // Columns start right after the icon width, and each later column advances by its
            // width plus spacing.
            var currentX = iconWidth;

            if (shouldLayout)
            {
                // Each label is centered in the row and pushed down by spacing. For example,
                // rowHeight 50, label height 20 and spacing 8 give y = 8 + 15 = 23.
                this.TitleLabel.Layout(GetBounds(currentX, spacing + ((rowHeight - titleLabelMeasure.Height) / 2), titleWidth, titleLabelMeasure.Height));
            }

            currentX += titleWidth + spacing;

            if (shouldLayout)
            {
                this._qtyLabel.Layout(GetBounds(currentX, spacing + ((rowHeight - qtyLabelMeasure.Height) / 2), qtyWidth, qtyLabelMeasure.Height));
            }

            currentX += qtyWidth + spacing;

            if (shouldLayout)
            {
                this._lastUpdateLabel.Layout(GetBounds(currentX, spacing + ((rowHeight - lastUpdateMeasure.Height) / 2), dateWidth, lastUpdateMeasure.Height));
            }

            currentX += dateWidth + spacing;

            if (shouldLayout)
            {
                // The shop button is measured within its column and the row height, then centered
                // both ways. The header's shop caption instead spans the full column width.
                if (this._shopButton != null)
                {
                    var measure = this._shopButton.GoodMeasure(shopWidth, rowHeight, MeasureConstraint.WidthAndHeightUpTo);
                    this._shopButton.Layout(GetBounds(currentX + ((shopWidth - measure.Width) / 2), spacing + ((rowHeight - measure.Height) / 2), measure.Width, measure.Height));
                }
                else
                {
                    var measure = this._shopLabel.MeasureText(shopWidth);
                    this._shopLabel.Layout(GetBounds(currentX, spacing + ((rowHeight - measure.Height) / 2), shopWidth, measure.Height));
                }
            }

            // Spacing above and below the row is added to the height; rowHeight 50 with spacing 8
            // returns 66.
            var buttonHeight = rowHeight + (2 * spacing);
            return new Size(width, buttonHeight);
        }

        public override void Draw(object sender, SkiaSharp.Views.Forms.SKPaintSurfaceEventArgs e)
        {
            // The icon, present only on data rows, sits VerticalMargin in from the left edge, or
            // from the right edge in right-to-left layouts, and is centered vertically.
            this._icon?.DrawIcon(e.Surface.Canvas, true, new SkiaSharp.SKPoint(this.IsRightToLeft ? (float)(this.Width - VerticalMargin - this._icon.ImageSize.Width) : (float)VerticalMargin, (float)(this.Height - this._icon.ImageSize.Height) / 2));

            var paint = Utilities.Layout.SkiaSharpHelper.ToPaint(Colors.BorderColor().ToSKColor(), SkiaSharp.SKPaintStyle.StrokeAndFill, 1f);
            // Draws a one-pixel border along the bottom edge, one pixel up so it stays inside the
            // surface.
            e.Surface.Canvas.DrawLine(new SkiaSharp.SKPoint(e.Info.Rect.Right - 1.0f, e.Info.Rect.Bottom - 1.0f), new SkiaSharp.SKPoint(e.Info.Rect.Left, e.Info.Rect.Bottom - 1.0f), paint);
        }

        protected override void OnBindingContextChanged()
        {
            if (!(this.BindingContext is EFinderDto model))
            {
                return;
            }

            this.TitleLabel.Text = model.Title;
            this._lastUpdateLabel.Text = model.Date;
            // Quantities are formatted with the invariant culture, so the digits do not follow the
            // device locale.
            if (model.Qty == NoQtyPlaceholderNumber)
            {
                this._qtyLabel.Text = LanguageExtensions.Localize("eFinder_NoQty");
            }
            else
            {
                this._qtyLabel.Text = model.Qty.ToString(CultureInfo.InvariantCulture);
            }

            // Only data rows have a shop button, so header rows ignore the command.
            if (this._shopButton != null)
            {
                this._shopButton.Command = model.ShopCommand;
            }
        }
    }
}
