/*
 * Row shape for a SQLite query whose single result column is named Count.
 */
using SQLite;

namespace VelbeVik.Services.Utilities
{
    public class CountResult
    {
        [Column("Count")]
        public int Count { get; set; }
    }
}
