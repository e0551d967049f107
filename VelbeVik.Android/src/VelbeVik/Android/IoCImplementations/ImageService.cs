/*
 * Reads an image's pixel dimensions without decoding its pixels. It works either from a stream or
 * from a path opened through the resolved file system.
 */
using System.IO;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.FileSystem;
using VelbeVik.Services.Image;
using Android.Graphics;
using FileMode = VelbeVik.Services.FileSystem.FileMode;

namespace VelbeVik.Android.IoCImplementations
{
    public class ImageService : IImageService
    {
        private readonly IFileSystem _fileSystem;

        public ImageService()
        {
            this._fileSystem = Resolver.Resolve<IFileSystem>();
        }

        public Task<ImageSize> GetPixelSize(string imagePath)
        {
            // The using declaration disposes the stream when this method returns, which is safe
            // only because the overload reads it fully before returning an already completed task.
            using var stream = this._fileSystem.GetFile(imagePath, FileMode.Open, AccessType.Read);
            return this.GetPixelSize(stream);
        }

        public Task<ImageSize> GetPixelSize(Stream imageStream)
        {
            BitmapFactory.Options options = new BitmapFactory.Options();
            // With InJustDecodeBounds set, DecodeStream fills OutWidth and OutHeight and returns
            // null instead of a bitmap.
            options.InJustDecodeBounds = true;
            options.InSampleSize = 1;

            using var image = BitmapFactory.DecodeStream(imageStream, new Rect(0, 0, 0, 0), options);
            // If the stream can't be decoded, Android sets these to -1, and the returned size
            // carries those values.
            int width = options.OutWidth;
            int height = options.OutHeight;
            return Task.FromResult(new ImageSize(width, height));
        }
    }
}
