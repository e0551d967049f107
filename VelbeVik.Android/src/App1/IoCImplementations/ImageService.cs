/*
 * Reads an image's pixel width and height on Android without decoding its pixels, either from a
 * path opened through the resolved file-system service or from a caller's stream, and returns the
 * result as an already completed task.
 */
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using VelbeVik.Services.FileSystem;
using VelbeVik.Services.Image;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using FileMode = VelbeVik.Services.FileSystem.FileMode;
using ImageSize = VelbeVik.Services.Image.ImageSize;

namespace App1.IoCImplementations
{
	public class ImageService : IImageService
	{
		public ImageService()
		{
			_fileSystem = Resolver.Resolve<IFileSystem>();
		}

		private IFileSystem _fileSystem;

		public Task<ImageSize> GetPixelSize(string imagePath)
		{
			// The stream overload does all its work before returning its task, so the image is
			// fully read before this using block disposes the file.
			using (var imageStream = _fileSystem.GetFile(imagePath, FileMode.Open, AccessType.Read))
			{
				return GetPixelSize(imageStream);
			}
		}

		public Task<ImageSize> GetPixelSize(Stream imageStream)
		{
			var bitmapFactoryOption = new BitmapFactory.Options();
			// InJustDecodeBounds makes DecodeStream fill only OutWidth and OutHeight and return no
			// bitmap, so the using block below normally holds null.
			bitmapFactoryOption.InJustDecodeBounds = true;
			bitmapFactoryOption.InSampleSize = 1;
			using (var bitmap = BitmapFactory.DecodeStream(imageStream, new Rect(0, 0, 0, 0), bitmapFactoryOption))
			{
				int width = bitmapFactoryOption.OutWidth;
				int height = bitmapFactoryOption.OutHeight;
				return Task.FromResult(new ImageSize(width, height));
			}
		}
	}
}
