/*
 * Pairs an image path with its image size for gallery display.
 */
using VelbeVik.Services.Image;

namespace VelbeVik.Models
{
    public class GalleryItem
    {
        public string ImagePath { get; set; }

        public ImageSize ImageSize { get; set; }
    }
}
