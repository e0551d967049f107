/*
 * Full-text search row: Content holds the searchable text and SourceId refers to the source
 * entity.
 */
namespace VelbeVik.Services.Base.Fts
{
    public interface IFtsEntity<TKey>
    {
        TKey SourceId { get; set; }
        string Content { get; set; }
    }
}
