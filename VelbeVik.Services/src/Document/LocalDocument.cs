/*
 * SQLite row for a local document in the LocalDocuments table, keyed by an auto-incremented
 * integer.
 */
using VelbeVik.Services.Base;
using SQLite;

namespace VelbeVik.Services.Document
{
    [Table("LocalDocuments")]
    public class LocalDocument : IModel<int>
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Stored as text; the repository searches it in Guid "N" format.
        /// </summary>
        public string Gid { get; set; }

        public int LocalIndex { get; set; }

        public string Name { get; set; }

        public string DravevioDocumentId { get; set; }

        public string DravevioDocumentPartId { get; set; }

        public bool IsCreatedByUser { get; set; }

        public bool IsPersistent { get; set; }
    }
}
