/*
 * Maps a TablesSettings row pairing a table name, which is the primary key, with an endpoint URL
 * string.
 */
using System.Diagnostics;
using SQLite;

namespace VelbeVik.Services.StartupAndConfig
{
    [Table("TablesSettings")]
    [DebuggerDisplay("Table: {TableName} Url: {UrlEndpoint}")]
    public class TableSettings
    {
        [PrimaryKey]
        public string TableName { get; set; }

        public string UrlEndpoint { get; set; }
    }
}
