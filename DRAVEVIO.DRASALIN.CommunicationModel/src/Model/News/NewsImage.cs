using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.News
{
    [ExcludeFromCodeCoverage]
    public class NewsImage
    {
        /// <summary>
        /// Carousel membership defaults to false, so callers placing inline images can omit it.
        /// </summary>
        public NewsImage(string url, int positionAfterParagraphId, string imageId, bool isCarouselItem = false)
        {
            this.Url = url;
            this.PositionAfterParagraphId = positionAfterParagraphId;
            this.ImageId = imageId;
            this.IsCarouselItem = isCarouselItem;
        }

        /// <summary>
        /// Parameterless constructor lets serializers create the object and fill properties
        /// afterwards.
        /// </summary>
        public NewsImage()
        {
        }

        /// <summary>
        /// The image URL.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Position of image in news is defined by id of paragraph.
        /// </summary>
        public int PositionAfterParagraphId { get; set; }

        /// <summary>
        /// The image ID.
        /// </summary>
        public string ImageId { get; set; }

        /// <summary>
        /// When true the image belongs to a carousel instead of a single inline spot.
        /// </summary>
        public bool IsCarouselItem { get; set; }
    }
}
