namespace VelbeVik.Services.AhEvents
{
    /// <summary>
    /// An event image to download: its id and address. Equal when both are equal.
    /// </summary>
    public class ImageInfo
    {
        public ImageInfo(string imageId, string imageUrl)
        {
            ImageId = imageId;
            ImageUrl = imageUrl;
        }

        public string ImageId { get; }

        public string ImageUrl { get; }

        public bool IsEmpty => string.IsNullOrEmpty(ImageId) || string.IsNullOrEmpty(ImageUrl);

        public override bool Equals(object obj)
        {
            return obj is ImageInfo other && other.ImageId == ImageId && other.ImageUrl == ImageUrl;
        }

        public override int GetHashCode()
        {
            return (ImageId?.GetHashCode() ?? 0) ^ (ImageUrl?.GetHashCode() ?? 0);
        }
    }

    public static class ImageFileNameHelper
    {
        /// <summary>
        /// File name under which an event image is stored, e.g. "ahevent_1234".
        /// </summary>
        public static string GetAhEventImageFileName(string imageId)
        {
            return "ahevent_" + imageId;
        }
    }
}
