/*
 * One row of the favourites list: an icon or an image in a 30-unit square on the left, and a
 * single-line, start-aligned title beside it. Binding a DashboardExclusiveItemModel fills the
 * title, chooses image or icon and takes the item's command. Layout reads which of the two is set
 * to place the left graphic.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Other;
using VelbeVik.SubViews.Application;
using VelbeVik.SubViews.Dashboard;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using Xamarin.Forms;

namespace VelbeVik.Controls.Dashboard
{
    public class ExclusiveButton : TileButton2
    {
        private readonly Image _image;
        private readonly IconButton _icon;

        public ExclusiveButton()
        {
            _image = new Image
            {
                Aspect = Aspect.AspectFit
            };

            _icon = new IconButton();

            TitleLabel.Ellipsis = EllipsisMode.SingleLineEllipsis;
            TitleLabel.HorizontalTextAlignment = TextAlignment.Start;

            Children.Add(TitleLabel);
            Children.Add(_image);
            Children.Add(_icon);

            Kind = TileButtonStyle.SimpleHover;
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var top = 2.0;
            var left = 2.0;

            if (_icon.Icon != null)
            {
                // The icon keeps its own image size, offset 4 from the corner; otherwise the image
                // is fitted into 30 by 30 at 2,2.
                _icon.Layout(GetBounds(4, 4, _icon.Icon.ImageSize.Width, _icon.Icon.ImageSize.Height));
            }
            else
            {
                _image.Layout(GetBounds(2, 2, 30, 30));
            }

            // The title column begins at 32 whichever graphic is shown.
            left += 30;

            var labelSize = TitleLabel.MeasureText(width);
            // The title is centred on a 34-unit band: a label 18 tall gets y = (30 - 18 + 4) / 2 =
            // 8, and its width leaves StandardSpace on each side of the column.
            TitleLabel.Layout(GetBounds(left + AppConstants.StandardSpace, (30 - labelSize.Height + 4) / 2, width - (left + 2 * AppConstants.StandardSpace),
                labelSize.Height));

            // Height is the taller of the label and the 30-unit slot, plus 2 above and 2 below, so
            // an 18-tall label gives 34.
            top += Math.Max(labelSize.Height, 30) + 2;

            return new Size(width, top);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other binding context leaves the row as it was.
            if (!(BindingContext is DashboardExclusiveItemModel item))
            {
                return;
            }

            TitleLabel.Text = item.PortfolioContent.Name;

            // An image path wins over the icon, which is then cleared so the image gets the slot.
            if (!string.IsNullOrEmpty(item.ImagePath))
            {
                _icon.Icon = null;
                _image.Source = ImageSourceFactory.GetImageSource(item.ImagePath);
            }
            else
            {
                var iconProperties = item.GetIconProperties();
                _icon.Icon = iconProperties.ImageProxy;
                _icon.IsAvailableOffline = iconProperties.IsAvailableOffline;
                _icon.IsUpdated = iconProperties.IsUpdated;
                _icon.IconEnabled = iconProperties.IconEnabled;
            }

            // Taps on the row run the item's command.
            Command = item.Command;
        }
    }
}
