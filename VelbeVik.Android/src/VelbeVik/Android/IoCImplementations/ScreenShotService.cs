/*
 * Renders the window's decor view synchronously into a bitmap of the same size, encodes it as PNG
 * into memory, and returns that stream inside an already completed task.
 */
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using VelbeVik.Services.Image;

namespace VelbeVik.Android.IoCImplementations
{
    /// <summary>
    /// Draws the current activity's window into a bitmap and returns it as a PNG stream.
    /// </summary>
    public class ScreenShotService : IScreenShotService
    {
        public Task<Stream> Capture()
        {
            var view = Xamarin.Essentials.Platform.CurrentActivity.Window.DecorView;
            var stream = new MemoryStream();
            using (var bitmap = Bitmap.CreateBitmap(view.Width, view.Height, Bitmap.Config.Argb8888))
            {
                using (var canvas = new Canvas(bitmap))
                {
                    view.Draw(canvas);
                }
                bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
            }
            // Rewinds the stream, because compressing leaves the position at the end and a reader
            // would otherwise get no bytes.
            stream.Position = 0;
            // The stream is not disposed here, so the caller owns it and must dispose it.
            return Task.FromResult<Stream>(stream);
        }
    }
}
