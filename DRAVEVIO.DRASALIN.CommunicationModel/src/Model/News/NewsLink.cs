/*
 * Link card for news content: a title, a description and a target URL, plus an image given as full
 * and thumbnail URLs and ids with an image title.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.News
{
    [ExcludeFromCodeCoverage]
    public class NewsLink
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public string Url { get; set; }

        public string ImageUrl { get; set; }

        public string ImageThumbnailUrl { get; set; }

        public string ImageTitle { get; set; }

        public string ImageId { get; set; }

        public string ImageThumbnailId { get; set; }
    }
}
