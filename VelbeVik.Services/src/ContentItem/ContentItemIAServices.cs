/*
 * Link row in the ContentItemIAServices table that pairs a content key with an IAServiceId, read
 * from JSON fields CID and IAServiceId.
 */
using Newtonsoft.Json;
using SQLite;

namespace VelbeVik.Services.ContentItem
{
    [Table("ContentItemIAServices")]
    public class ContentItemIAServices
    {
        [JsonProperty("CID"), Indexed]
        public string ContentKey { get; set; }

        [JsonProperty("IAServiceId"), Indexed]
        public int IAServiceId { get; set; }
    }
}
