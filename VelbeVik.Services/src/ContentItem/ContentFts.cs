/*
 * Full-text-search row in the ContentsFts table that pairs a source id with its searchable
 * content.
 */
using VelbeVik.Services.Base.Fts;
using SQLite;

namespace VelbeVik.Services.ContentItem
{
    [Table("ContentsFts")]
    public class ContentFts : FtsEntityBase<string>
    {
        public ContentFts() { }

        public ContentFts(string sourceId, string content)
            : base(sourceId, content)
        {
        }
    }
}
