/*
 * Extends the link button with a picture downloaded from the bound item's ImageUrl. When there is
 * no URL or the download fails, the image is hidden, and Draw paints the product icon on the Skia
 * canvas instead. The layout puts a square image area centred at the top with the title below it,
 * and the title's bottom sets the measured height.
 */
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Controls.Dashboard;
using VelbeVik.Services.Navigation;
using DRAVEVIO.DRASALIN.Common.Gateways;
using VelbeVik.Services.Pis;
using DRAVEVIO.DRASALIN.Common.Utilities;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Http;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using VelbeVik.Navigator;
using VelbeVik.Utilities.Image;

namespace VelbeVik.SubViews.Products.SubProduct
{
    public class SubProductLinkImageButton : SubProductLinkButton
    {
        private readonly Image _image;
        private readonly IHttpClientFactory _httpClientFactory;

        private const int _defaultImageHeight = 768;
        /// <summary>
        /// Height of the top band that holds the image, in layout units; the title starts just
        /// below it.
        /// </summary>
        private const int _visibleImageHeight = 96;

        public SubProductLinkImageButton() : base()
        {
            _httpClientFactory = Resolver.Resolve<IHttpClientFactory>();
            _image = new Image
            {
                Aspect = Aspect.AspectFit,
            };

            Children.Add(_image);
            Icon = SvgImageProvider.ProductIconSource32;
            TitleLabel.LineBreakMode = LineBreakMode.CharacterWrap;
        }

        protected override async void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var item = BindingContext as SubProductLinkInfo;
            // The item may be null, in which case the URL is null and the icon is shown.
            await LoadImageFromUrl(item?.ImageUrl);
        }

        private async Task LoadImageFromUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                ShowIcon();
                return;
            }

            bool imageLoaded = false;
            try
            {
                // Any failure, whether a network error or a bad URL, is swallowed here and falls
                // through to showing the icon.
                using (HttpClient client = _httpClientFactory.GetHttpClient())
                {
                    var bytes = await client.GetByteArrayAsync(url);
                    // The stream factory builds a fresh MemoryStream over the same downloaded
                    // bytes each time the image source reads it.
                    _image.Source = ImageSource.FromStream(() => new MemoryStream(bytes));
                    imageLoaded = true;
                }
            }
            catch (Exception)
            {
            }

            if (!imageLoaded)
            {
                ShowIcon();
            }
        }

        private void ShowIcon()
        {
            _image.IsVisible = false;
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var space = AppConstants.StandardSpace;
            // The image is a square with side w. If StandardSpace were 8, w = 96 − 12 = 84, the
            // image would sit at y = 8, and the title would start at y = 100.
            var w = _visibleImageHeight - 1.5 * space;

            if (_image.IsVisible)
            {
                _image.Layout(GetBounds((width - w) / 2d, space, w, w));
            }

            var labelBottomMargin = _visibleImageHeight + space * 0.5;
            // Bottom space is 2.5 spaces on iOS and 2 spaces elsewhere, which shortens the height
            // left for the title.
            var bottomSpace = (Device.RuntimePlatform == Device.iOS ? 2.5 : 2) * space;
            var th = height - w - bottomSpace - space * 0.5;
            var titleSize = TitleLabel.MeasureText(width - 2 * space, th);
            TitleLabel.Layout(GetBounds((width - titleSize.Width) / 2d, labelBottomMargin, titleSize.Width, th));

            // The returned height is the bottom of the title plus one standard space.
            return new Size(width, TitleLabel.Y + TitleLabel.Height + space);
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            // The canvas is cleared before the base draws, and the icon is painted only when the
            // image is hidden.
            e.Surface.Canvas.Clear();
            base.Draw(sender, e);

            if (!_image.IsVisible)
            {
                Icon?.DrawIcon(e.Surface.Canvas, IsEnabled);
            }
        }
    }
}
