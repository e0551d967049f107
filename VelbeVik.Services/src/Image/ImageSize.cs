namespace VelbeVik.Services.Image
{
    /// <summary>
    /// Pixel size of an image.
    /// </summary>
    public class ImageSize
    {
        public ImageSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }
    }
}
