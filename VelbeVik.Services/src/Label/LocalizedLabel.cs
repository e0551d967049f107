using SQLite;
using VelbeVik.Services.Utilities.DataAccess;

namespace VelbeVik.Services.Label
{
    /// <summary>
    /// A translated UI text: Value of Key in Language. The table's primary key is (Key, Language), which
    /// DatabaseInitializer creates; it has no other column.
    /// </summary>
    [Table(TableNames.LOCALIZATIONS)]
    public class LocalizedLabel
    {
        [Indexed]
        public string Key { get; set; }

        [Indexed]
        public string Language { get; set; }

        public string Value { get; set; }
    }
}
