/*
 * Maps one row of the SQLite "Hierarchy" table, pairing a ContentId with a ParentId, both indexed,
 * under an auto-incremented Id key.
 */
using VelbeVik.Services.Base;
using SQLite;

namespace VelbeVik.Services.Navigation
{
    [Table("Hierarchy")]
    public class HierarchyItem : IModel<int>
    {
        [PrimaryKey, AutoIncrement, Indexed]
        public int Id { get; set; }
        [Indexed]
        public int ParentId { get; set; }

        [Indexed]
        public int ContentId { get; set; }

    }
}
