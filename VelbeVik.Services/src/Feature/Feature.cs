using SQLite;
using VelbeVik.Services.Utilities.DataAccess;

namespace VelbeVik.Services.Feature
{
    /// <summary>
    /// One feature or benefit line of a content item, in display order.
    /// </summary>
    [Table(TableNames.FEATURES)]
    public class Feature
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string ContentKey { get; set; }

        public string Content { get; set; }

        public int Order { get; set; }

        public BenefitType Benefit { get; set; }
    }
}
