/*
 * Row shape for a content key, its searchable text and its content type.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;

namespace VelbeVik.Services.ContentItem
{
    public class ContentItemInfo
    {
        public string Key { get; set; }

        public string Content { get; set; }

        public ContentType ContentType { get; set; }
    }
}
