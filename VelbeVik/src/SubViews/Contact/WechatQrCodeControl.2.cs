/*
 * Draws the WeChat QR code image with a share button, a WeChat icon and a localized caption below
 * it. OnGoodLayout places the image at the top and stores its bounds in _imageRect. It then lays
 * the two icon buttons and the caption out in one row underneath. Draw paints the image into the
 * stored bounds, and the share command is passed straight through to the share button.
 */
using System;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using NGraphics;
using NGraphics.Interfaces;
using Xamarin.Forms;
using Rect = NGraphics.Rect;
using Size = Xamarin.Forms.Size;

namespace VelbeVik.SubViews.Contact
{
    /// <inheritdoc/>
    internal class WechatQrCodeControl : TileButtonBase2
    {
        /// <summary>Represents the QR code image</summary>
        private readonly ImageProxy image;
        /// <summary>Bounds of the QR code image</summary>
        private Rect _imageRect;
        /// <summary>The text that invites users to scan the QR</summary>
        private readonly ExtendedLabel _descriptionLabel;
        /// <summary>Button that shares the QR code image</summary>
        private readonly IconButton _shareButton = new IconButton
        {
            Icon = SvgImageProvider.ShareAppIconSource,
            Kind = TileButton2.TileButtonStyle.NoHoverBackground
        };
        /// <summary>WeChat icon</summary>
        private readonly IconButton _wechatButton = new IconButton
        {
            Icon = SvgImageProvider.WechatBlackIconSource,
            Kind = TileButton2.TileButtonStyle.None
        };

        /// <summary>
        /// Reads and writes the share button's Command, so the view can attach the view model's
        /// command after construction.
        /// </summary>
        public DelegateCommand ShareQrCodeCommand { get => _shareButton.Command; set => _shareButton.Command = value; }

        ///<inheritdoc />
        public WechatQrCodeControl()
        {
            image = SvgImageProvider.WechatQrCodeImage;

            _descriptionLabel = new ExtendedLabel
            {
                Text = "China_Contact_Wechat_QR_Caption".Localize(),
                FontStyle = FontStyleProvider.FSStandard
            };

            Children.Add(_shareButton);
            Children.Add(_wechatButton);
            Children.Add(_descriptionLabel);
        }

        /// <inheritdoc/>
        protected override Size OnGoodLayout(double width,
            double height,
            bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            var currentY = SafeArea.Top + AppConstants.ContentMargin;
            // The left inset is the larger of the margin and the left safe area, while the top
            // inset adds both together.
            var currentX = Math.Max(AppConstants.ContentMargin, SafeArea.Left);

            _imageRect = new Rect(currentX, currentY, image.ImageSize.Width, image.ImageSize.Height);
            currentY += _imageRect.Height;
            currentY += AppConstants.StandardSpace;
            
            _shareButton.Layout(GetBounds(currentX, currentY, _shareButton.Icon.ImageSize.Width, _shareButton.Icon.ImageSize.Height));
            // Each icon takes exactly its image width, so the next item starts one StandardSpace
            // after it.
            currentX += _shareButton.Icon.ImageSize.Width + AppConstants.StandardSpace;

            _wechatButton.Layout(GetBounds(currentX, currentY, _wechatButton.Icon.ImageSize.Width, _wechatButton.Icon.ImageSize.Height));
            currentX += _wechatButton.Icon.ImageSize.Width;

            // The caption may wrap within the width left of the icons, less the right safe area.
            var descriptionLabelSize = _descriptionLabel.MeasureText(width - currentX - SafeArea.Right, double.PositiveInfinity); 
            // The caption is centred against the WeChat icon's height. With a 40-unit icon and a
            // 20-unit caption it moves down (40-20)/2 = 10. A caption taller than the icon gives a
            // negative offset, which is clamped to 0.
            _descriptionLabel.Layout(GetBounds(
                currentX + AppConstants.StandardSpace,
                currentY + (int) Math.Max((_wechatButton.Icon.ImageSize.Height - descriptionLabelSize.Height) / 2, 0),
                descriptionLabelSize.Width,
                descriptionLabelSize.Height));
            // The row advances by the WeChat icon height only, so the caption's own height does
            // not enter the returned size.
            currentY += _wechatButton.Icon.ImageSize.Height;

            return new Size(width, currentY + SafeArea.Bottom);
        }

        /// <inheritdoc/>
        public override void Draw(ICanvas canvas, Rect rect)
        {
            // Uses the bounds stored by the last layout pass, scaled for drawing, and keeps the
            // image's aspect ratio.
            image.DrawIcon(canvas, GetScaledBounds(_imageRect.X, _imageRect.Y, _imageRect.Width, _imageRect.Height),
                preserveAspect: true);

            base.Draw(canvas, rect);
        }
    }
}
