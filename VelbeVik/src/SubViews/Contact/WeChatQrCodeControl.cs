/*
 * Shows two QR code images loaded from embedded resources, each with a share button and a caption,
 * and a WeChat icon between the first share button and its caption. The share commands come from a
 * WeChatContactViewModel when it becomes the binding context. OnGoodLayout both measures and, when
 * shouldLayout is true, places the children. Larger screens get two side-by-side columns, while
 * compact or small screens stack the two groups vertically. The returned size is the full width
 * and the accumulated height plus the bottom safe area.
 */
using System;
using System.Linq;
using System.Reflection;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Contact
{
    public class WeChatQrCodeControl : EmptyTileButton
    {
        /// <summary>
        /// The QR images are drawn as fixed squares of this size in both layouts.
        /// </summary>
        private const int QrCodeImageSize = 250;

        private readonly Image _qrCodeImage;
        private readonly Image _qrCode2Image;
        private readonly IconButton _shareButton;
        private readonly IconButton _share2Button;
        private readonly IconButton _weChatButton;
        private readonly ExtendedLabel _descriptionLabel;
        private readonly ExtendedLabel _description2Label;

        public WeChatQrCodeControl()
        {
            var info = typeof(AppConstants).GetTypeInfo();
            var assembly = info?.Assembly;

            // FromStream takes a factory, so the resource is opened when the image loads. A null
            // assembly yields a null stream through the ?. operators.
            _qrCodeImage = new Image
            {
                Source = ImageSource.FromStream(() => assembly?.GetManifestResourceStream("wechat_qrcode.png")),
            };
            Children.Add(_qrCodeImage);
            _shareButton = new IconButton
            {
                Icon = SvgImageProvider.ShareAppIconSource,
                Kind = TileButton2.TileButtonStyle.NoHoverBackground,
            };
            Children.Add(_shareButton);
            _weChatButton = new IconButton
            {
                Icon = SvgImageProvider.WechatBlackIconSource,
                Kind = TileButton2.TileButtonStyle.None,
            };
            Children.Add(_weChatButton);
            _descriptionLabel = new ExtendedLabel
            {
                Text = "China_Contact_Wechat_QR_Caption".Localize(),
                FontStyle = FontStyleProvider.FSStandard
            };
            Children.Add(_descriptionLabel);

            _qrCode2Image = new Image
            {
                Source = ImageSource.FromStream(() => assembly?.GetManifestResourceStream("wechat_qrcode2.png"))
            };
            Children.Add(_qrCode2Image);
            _share2Button = new IconButton
            {
                Icon = SvgImageProvider.ShareAppIconSource,
                Kind = TileButton2.TileButtonStyle.NoHoverBackground,
            };
            Children.Add(_share2Button);
            _description2Label = new ExtendedLabel
            {
                Text = "China_Contact_Wechat_QR_2_Caption".Localize(),
                FontStyle = FontStyleProvider.FSStandard
            };
            Children.Add(_description2Label);
        }

        protected override void OnBindingContextChanged()
        {
            // Any other binding context leaves both share buttons without commands.
            if (!(BindingContext is WeChatContactViewModel viewModel))
                return;

            _shareButton.Command = viewModel.ShareQrCodeCommand;
            _share2Button.Command = viewModel.ShareQrCode2Command;
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // y accumulates height through the layout and is the value returned, so measuring with
            // shouldLayout false gives the same height without moving anything.
            var y = 2 * AppConstants.ContentMargin;
            var x = AppConstants.ContentMargin + SafeArea.Left;
            // The side-by-side layout is used only when the screen is neither compact nor small.
            var isSmallMobile = AppConstants.IsCompact || AppConstants.IsSmallScreen;

            // Each caption is measured at half of this width, with unbounded height.
            var availableWidth = width - SafeArea.HorizontalMargins - 2 * AppConstants.ContentMargin;

            var textArea = _descriptionLabel.MeasureText(availableWidth / 2, double.PositiveInfinity);
            var text2Area = _description2Label.MeasureText(availableWidth / 2, double.PositiveInfinity);

            // Each column is as wide as its QR image or its button-and-caption row, whichever is
            // wider. Column 1 holds two icons and two gaps; column 2 holds one icon and one gap.
            var object1Width = Math.Max(QrCodeImageSize, _shareButton.Icon.ImageSize.Width + _weChatButton.Icon.ImageSize.Width + 2 * AppConstants.StandardSpace + textArea.Width);
            var object2Width = Math.Max(QrCodeImageSize, _share2Button.Icon.ImageSize.Width + AppConstants.StandardSpace + text2Area.Width);

            if (!isSmallMobile)
            {
                // The free width is split into three equal gaps: before column 1, after column 1
                // (alongside one ContentMargin), and after column 2. For example, (900 - 300 - 250
                // - 20) / 3 = 110. The result can be negative when the columns do not fit.
                var qrSpacing = (availableWidth - object1Width - object2Width - AppConstants.ContentMargin) / 3.0 ;

                var object1X = x + qrSpacing;
                // This offset is built from object1Width, so the second column starts after the
                // full width of the first column.
                var object2X = object1X + object1Width + AppConstants.ContentMargin + qrSpacing;

                // All children are placed only when shouldLayout is true, while every x and y
                // offset is still computed, so the measured height matches.
                if (shouldLayout)
                {
                    _qrCodeImage.Layout(GetBounds(object1X, y, QrCodeImageSize, QrCodeImageSize));
                    _qrCode2Image.Layout(GetBounds(object2X, y, QrCodeImageSize, QrCodeImageSize));
                }
                // The button rows of both columns share this y.
                y += QrCodeImageSize + AppConstants.StandardSpace;

                // This centres the button row under the QR image. For example, a row 300 wide
                // under a 250 image starts 25 to the left of object1X.
                var imageX = object1X + (QrCodeImageSize - object1Width) / 2;

                if (shouldLayout)
                {
                    _shareButton.Layout(GetBounds(imageX, y, _shareButton.Icon.ImageSize.Width, _shareButton.Icon.ImageSize.Height));
                }
                imageX += _shareButton.Icon.ImageSize.Width + AppConstants.StandardSpace;

                if (shouldLayout)
                {
                    _weChatButton.Layout(GetBounds(imageX, y, _weChatButton.Icon.ImageSize.Width, _weChatButton.Icon.ImageSize.Height));
                }
                imageX += _weChatButton.Icon.ImageSize.Width + AppConstants.StandardSpace;

                if (shouldLayout)
                {
                    // The caption is vertically centred on the icon when it is shorter than the
                    // icon, and top-aligned otherwise.
                    _descriptionLabel.Layout(GetBounds(imageX, y + Math.Max((_weChatButton.Icon.ImageSize.Height - textArea.Height) / 2, 0), textArea.Width, textArea.Height));
                }

                // Column 2's row is centred under its own QR image in the same way.
                var image2X = object2X + (QrCodeImageSize - object2Width) / 2;

                if (shouldLayout)
                {
                    _share2Button.Layout(GetBounds(image2X, y, _shareButton.Icon.ImageSize.Width, _shareButton.Icon.ImageSize.Height));
                }
                image2X += _share2Button.Icon.ImageSize.Width + AppConstants.StandardSpace;

                if (shouldLayout)
                {
                    _description2Label.Layout(GetBounds(image2X, y + Math.Max((_share2Button.Icon.ImageSize.Height - text2Area.Height) / 2, 0), text2Area.Width, text2Area.Height));
                }
                // The row height is taken from the WeChat icon for both columns.
                y += _weChatButton.Icon.ImageSize.Height + AppConstants.ContentMargin;
            }
            else
            {
                // Stacked path: each QR image is centred horizontally in the available width.
                var imageX = x + (availableWidth - QrCodeImageSize) / 2;
                if (shouldLayout)
                {
                    _qrCodeImage.Layout(GetBounds(imageX, y, QrCodeImageSize, QrCodeImageSize));
                }
                y += QrCodeImageSize + AppConstants.StandardSpace;

                // The button row is centred by its own width, which can differ from the QR image's
                // width.
                imageX = x + (availableWidth - object1Width) / 2;

                if (shouldLayout)
                {
                    _shareButton.Layout(GetBounds(imageX, y, _shareButton.Icon.ImageSize.Width, _shareButton.Icon.ImageSize.Height));
                }
                imageX += _shareButton.Icon.ImageSize.Width + AppConstants.StandardSpace;

                if (shouldLayout)
                {
                    _weChatButton.Layout(GetBounds(imageX, y, _weChatButton.Icon.ImageSize.Width, _weChatButton.Icon.ImageSize.Height));
                }
                imageX += _weChatButton.Icon.ImageSize.Width + AppConstants.StandardSpace;

                if (shouldLayout)
                {
                    // In the stacked path the caption gets one extra StandardSpace beyond the gap
                    // already added to imageX.
                    _descriptionLabel.Layout(GetBounds(imageX + AppConstants.StandardSpace, y + Math.Max((_weChatButton.Icon.ImageSize.Height - textArea.Height) / 2, 0), textArea.Width, textArea.Height));
                }
                // Two ContentMargins separate the first group from the second QR image.
                y += _weChatButton.Icon.ImageSize.Height + 2 * AppConstants.ContentMargin;

                imageX = x + (availableWidth - QrCodeImageSize) / 2;
                if (shouldLayout)
                {
                    _qrCode2Image.Layout(GetBounds(imageX, y, QrCodeImageSize, QrCodeImageSize));
                }
                y += QrCodeImageSize + AppConstants.StandardSpace;

                imageX = x + (availableWidth - object2Width) / 2;

                if (shouldLayout)
                {
                    _share2Button.Layout(GetBounds(imageX, y, _share2Button.Icon.ImageSize.Width, _share2Button.Icon.ImageSize.Height));
                }
                imageX += _share2Button.Icon.ImageSize.Width + AppConstants.StandardSpace;

                if (shouldLayout)
                {
                    _description2Label.Layout(GetBounds(imageX + AppConstants.StandardSpace, y + Math.Max((_share2Button.Icon.ImageSize.Height - text2Area.Height) / 2, 0), text2Area.Width, text2Area.Height));
                }
                y += _share2Button.Icon.ImageSize.Height + AppConstants.ContentMargin;
            }

            // The bottom safe area is added so the last row stays clear of it.
            return new Size(width, y + SafeArea.Bottom);
        }
    }
}
