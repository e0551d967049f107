using SQLite;

namespace VelbeVik.Services.Image
{
    /// <summary>
    /// Pixel size of a downloaded image, by its id (rest/list/{version}/image/{language}-{country}).
    /// </summary>
    [Table("OfflineImageSizes")]
    public class OfflineImageSize
    {
        [PrimaryKey]
        public string ImageId { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }
    }
}
