/*
 * Resizes the image at the given path, saves it as JPEG and returns a string.
 */
namespace VelbeVik.Services.Image
{
    public interface IImageResizer
    {
        string ResizeAndSaveAsJpg(string path);
    }
}
