using SQLite;
using VelbeVik.Services.Utilities.DataAccess;

namespace VelbeVik.Services.Label
{
    /// <summary>
    /// A translated UI text: Value of Key in Language.
    /// </summary>
    [Table(TableNames.LOCALIZATIONS)]
    public class LocalizedLabel
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Indexed]
        public string Key { get; set; }

        [Indexed]
        public string Language { get; set; }

        public string Value { get; set; }
    }
}
