/*
 * Shows a new-product row on the dashboard: a 72-unit image slot at the left and a title of up to
 * four lines beside it, centred vertically. On binding, the image slot is filled in order of
 * preference: a local image path, then an image downloaded from a URL, then a fallback vector icon
 * painted in Draw. Any image view from an earlier binding is removed first, and a download that
 * finishes after a rebind is discarded by comparing it with the current image view.
 */
using System;
using VelbeVik.Base;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Utilities.Http;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using System.Net.Http;
using System.Threading.Tasks;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.Controls.Dashboard
{
    public class DashboardNewProductButton : BaseStackButton
    {
        private Image _imageButton;
        private FocalImageButton _focalImageButton;
        private readonly IHttpClientFactory _httpClientFactory;

        /// <summary>
        /// The side length of the square image slot; both the image and the fallback icon are
        /// positioned relative to it.
        /// </summary>
        private const int ImageSize = 72;

        public DashboardNewProductButton()
        {
            _httpClientFactory = Resolver.Resolve<IHttpClientFactory>();
            TitleLabel.FontStyle = FontStyleProvider.FSTileTitle;
            TitleLabel.Ellipsis = EllipsisMode.MultiLineEllipsis;
            TitleLabel.HorizontalTextAlignment = TextAlignment.Start;
            BackgroundColor = Colors.BackgroundColor();
        }

        /// <summary>
        /// async void lets the download run after binding; exceptions from the download itself are
        /// caught inside LoadImageFromUrl.
        /// </summary>
        protected override async void OnBindingContextChanged()
        {
            if (!(BindingContext is DashboardNewProductItem item))
                return;
            TitleLabel.Text = item.Title;
            if (_focalImageButton != null)
            {
                Children.Remove(_focalImageButton);
                _focalImageButton = null;
            }
            if (_imageButton != null)
            {
                Children.Remove(_imageButton);
                _imageButton = null;
            }
            // The icon is cleared first, so Draw paints nothing while a local or downloaded image
            // is in use.
            Icon = null;
            if (!string.IsNullOrEmpty(item.ImagePath))
            {
                _focalImageButton = new FocalImageButton()
                {
                    ScalingMode = ScalingModeKind.Fit,
                    ImagePath = item.ImagePath,
                };

                Children.Add(_focalImageButton);
            }
            else if (!string.IsNullOrEmpty(item.ImageUrl))
            {
                _imageButton = new Image()
                {
                    Aspect = Aspect.AspectFit,
                };

                Children.Add(_imageButton);
                await LoadImageFromUrl(item.ImageUrl);
            }
            else
            {
                Icon = SvgImageProvider.ProductIconSource32;
            }
        }

        private async Task LoadImageFromUrl(string url)
        {
            // The image view is captured before the await; if a rebind replaces _imageButton in
            // the meantime, the downloaded bytes and any error are ignored.
            var image = _imageButton;
            try
            {
                using (var client = _httpClientFactory.GetHttpClient())
                {
                    byte[] imageBytes = await client.GetByteArrayAsync(url);
                    if (image != _imageButton)
                        return;
                    // The stream factory creates a new MemoryStream over the same bytes each time
                    // the image source is read.
                    image.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(imageBytes));
                    return;
                }
            }
            catch (Exception)
            {
                // If the image fails to load, we set the icon to the default icon
                if (image == _imageButton)
                    Icon = SvgImageProvider.ProductIconSource32;
            }
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            base.Draw(sender, e);
            if (Icon == null)
                return;

            var canvas = e.Surface.Canvas;
            // The icon is centred within the image slot and vertically in the row: a 32-wide icon
            // sits at x = 2×StandardSpace + 20.
            Icon.DrawIcon(canvas, this.IsEnabled, new SkiaSharp.SKPoint(2 * AppConstants.StandardSpace + (ImageSize - this.Icon.ImageSize.Width) / 2, (float)(this.Height - this.Icon.ImageSize.Height) / 2));
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            base.OnGoodLayout(width, height, shouldLayout, measureConstraint);

            var lineHeight = TitleLabel.GetFontHeight();

            var x = ImageSize + 3 * AppConstants.StandardSpace;
            var widthRequest = width - x - 2 * AppConstants.StandardSpace;
            var heightRequest = 4 * lineHeight;
            var titleSize = TitleLabel.MeasureText(widthRequest, heightRequest);

            // Titles taller than four lines are limited to four line heights plus four line
            // spacings, and the label's ellipsis mode clips the rest.
            if (titleSize.Height > heightRequest)
            {
                titleSize.Height = heightRequest + 4 * TitleLabel.LineSpacing;
            }

            var labelY = (height - titleSize.Height) / 2;
            TitleLabel.Layout(GetBounds(x, labelY, titleSize.Width, titleSize.Height));

            _imageButton?.Layout(GetBounds(2 * AppConstants.StandardSpace, (height - ImageSize) / 2, ImageSize, ImageSize));
            _focalImageButton?.Layout(GetBounds(2 * AppConstants.StandardSpace, (height - ImageSize) / 2, ImageSize, ImageSize));

            // The row keeps the height it was offered; the title and image are only centred within
            // it.
            return new Size(width, height);
        }
    }

    /// <summary>
    /// Binding data for one row; a non-empty ImagePath takes precedence over ImageUrl.
    /// </summary>
    public class DashboardNewProductItem : BaseStackButtonItem
    {
        public string SubTitle { get; set; }
        public string ImagePath { get; set; }
        public string ImageUrl { get; set; }
    }
}
