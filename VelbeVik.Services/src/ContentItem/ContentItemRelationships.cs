namespace VelbeVik.Services.ContentItem
{
    using Newtonsoft.Json;

    /// <summary>
    /// Link table row joining a content item key to a relationship id; one key may appear with many
    /// relationships.
    /// </summary>
    [SQLite.Table("ContentItemRelationships")]
    public class ContentItemRelationships
    {
        /// <summary>
        /// Gets or sets the Id that Sitecore uses to identify a single Content Item.
        /// </summary>
        [JsonProperty("CID")]
        [SQLite.Indexed]
        public string ContentKey { get; set; }

        [SQLite.Indexed]
        [JsonProperty("RelationshipId")]
        public int RelationshipId { get; set; }
    }
}
