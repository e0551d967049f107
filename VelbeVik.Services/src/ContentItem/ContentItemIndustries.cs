namespace VelbeVik.Services.ContentItem
{
    using Newtonsoft.Json;

    /// <summary>
    /// Link table row joining a content item key to an industry id; one key may appear with many
    /// industries.
    /// </summary>
    [SQLite.Table("ContentItemIndustries")]
    public class ContentItemIndustries
    {
        /// <summary>
        /// Gets or sets the Id that Sitecore uses to identify a single Content Item.
        /// </summary>
        [JsonProperty("CID")]
        [SQLite.Indexed]
        public string ContentKey { get; set; }

        [SQLite.Indexed]
        [JsonProperty("IndustryId")]
        public int IndustryId { get; set; }
    }
}
