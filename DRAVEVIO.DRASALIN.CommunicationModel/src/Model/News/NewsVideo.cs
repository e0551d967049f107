/*
 * Builds a video entry whose Id is derived from its links. The three-argument constructor puts
 * https: in front of links that lack an http prefix, then hashes SourceLink concatenated with
 * ThumbnailLink as UTF-8 through the given INewsVideoHashProvider and lowercases the result. If
 * either link is null or empty, Id becomes the empty string and the provider is not called.
 */
using System.Text;

using DRAVEVIO.DRASALIN.CommunicationModel.Interfaces;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.News
{
    public class NewsVideo
    {
        /// <summary>
        /// Leaves Id, SourceLink and ThumbnailLink null.
        /// </summary>
        public NewsVideo()
        {
        }

        public NewsVideo(string sourceLink, string thumbnailLink, INewsVideoHashProvider hashProvider)
        {
            if (!string.IsNullOrEmpty(sourceLink))
            {
                // Any link starting with http, https included, is kept as is; a link starting with
                // two slashes gets https: in front.
                SourceLink = sourceLink.StartsWith("http") ? sourceLink : "https:" + sourceLink;
            }

            if (!string.IsNullOrEmpty(thumbnailLink))
            {
                ThumbnailLink = thumbnailLink.StartsWith("http") ? thumbnailLink : "https:" + thumbnailLink;
            }

            // Checks the normalized properties, so a null or empty input on either side leaves Id
            // empty and skips hashProvider, which may then even be null.
            if (string.IsNullOrEmpty(SourceLink) || string.IsNullOrEmpty(ThumbnailLink))
            {
                Id = string.Empty;
                return;
            }

            var utf8Encoding = new UTF8Encoding();
            // Lowercasing makes Id independent of the letter case the provider returns.
            Id = hashProvider.GetMd5Hash(utf8Encoding.GetBytes(SourceLink + ThumbnailLink)).ToLower();
        }

        public string Id { get; set; }

        public string SourceLink { get; set; }

        public string ThumbnailLink { get; set; }
    }
}
