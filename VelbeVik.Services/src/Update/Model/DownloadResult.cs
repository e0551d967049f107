/*
 * Pairs a byte array with a media type string. The constructor assigns both, and both stay
 * settable afterwards.
 */
namespace VelbeVik.Services.Update.Model
{
    public class DownloadResult
    {
        public DownloadResult(byte[] content, string contentMediaType)
        {
            Content = content;
            ContentMediaType = contentMediaType;
        }

        public byte[] Content { get; set; }

        public string ContentMediaType { get; set; }
    }
}
