/*
 * Keeps a FocalImageButton's ImageSize in step with the pixel dimensions of its image. On each
 * element change the renderer unhooks the previous button, subscribes to the new one's
 * SourceChanged and measures the image. Every later source change measures again. Measuring opens
 * the button's image stream and asks the resolved IImageService for its pixel size.
 */
using System;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Widget;
using VelbeVik.Android.Renderers;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Services.Image;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ImageSource = Xamarin.Forms.ImageSource;

[assembly: ExportRenderer(typeof(FocalImageButton), typeof(FocalImageButtonRenderer))]
namespace VelbeVik.Android.Renderers
{
    public class FocalImageButtonRenderer : ViewRenderer
    {
        private FocalImageButton _button;
        private readonly IImageService _imageService;

        public FocalImageButtonRenderer(global::Android.Content.Context context) : base(context)
        {
            _imageService = Resolver.Resolve<IImageService>();
        }
        protected override async void OnElementChanged(ElementChangedEventArgs<View> e)
        {
            base.OnElementChanged(e);
            // Cleanup runs before the null check, so a renderer switching to an element that is
            // not a FocalImageButton still releases the old button.
            Cleanup();

            SetLayerType(global::Android.Views.LayerType.Hardware, null);

            var button = e.NewElement as FocalImageButton;
            if (button == null)
            {
                return;
            }

            _button = button;
            _button.SourceChanged += OnSourceChanged;
            await UpdateSize();
        }

        private async void OnSourceChanged(object sender, EventArgs eventArgs)
        {
            await UpdateSize();
        }
        private async Task UpdateSize()
        {
            try
            {
                // With neither a path nor a resource set there is nothing to measure, and
                // ImageSize keeps its previous value.
                if (string.IsNullOrWhiteSpace(_button.ImagePath) && string.IsNullOrWhiteSpace(_button.ImageResource))
                {
                    return;
                }

                using (var imageStream = _button.GetImageStream())
                {
                    var size = await _imageService.GetPixelSize(imageStream);

                    // A reported size of, for example, 0 by 300 leaves ImageSize unchanged; only
                    // two positive dimensions are applied.
                    if (size.Width > 0 && size.Height > 0)
                    {
                        _button.ImageSize = new Xamarin.Forms.Size(size.Width, size.Height);
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Unsubscribes from the button and forgets it; when no button is held it does nothing.
        /// </summary>
        private void Cleanup()
        {
            if (_button != null)
            {
                _button.SourceChanged -= OnSourceChanged;
                _button = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            Cleanup();
            base.Dispose(disposing);
        }
    }
}
