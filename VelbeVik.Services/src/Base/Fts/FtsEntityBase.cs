/*
 * Base for full-text search rows that pairs a source record's key with its searchable text; the
 * second constructor fills both.
 */
using SQLite;

namespace VelbeVik.Services.Base.Fts
{
    public abstract class FtsEntityBase<TKey> : IFtsEntity<TKey>
    {
        public TKey SourceId { get; set; }

        public string Content { get; set; }

        protected FtsEntityBase(){}

        protected FtsEntityBase(TKey sourceId, string content)
        {
            SourceId = sourceId;
            Content = content;
        }
    }
}
