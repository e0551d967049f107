/*
 * Stores one SQLite row per migration in the _MigrationHistory table, keyed by DbVersion,
 * recording its name and when it ran.
 */
using SQLite;
using System;

namespace VelbeVik.Services.DbInitializer
{
    [Table("_MigrationHistory")]
    public class MigrationHistoryItem
    {
        public MigrationHistoryItem()//Need parameterless constructor for SQLite
        {
        }

        public MigrationHistoryItem(Migration migration)
        {
            DbVersion = migration.DbVersion;
            MigrationName = migration.Name;
            // Uses local time from DateTime.Now, not UTC.
            ExecutedAt = DateTime.Now;
        }

        [PrimaryKey, Indexed]
        public int DbVersion { get; set; }

        public string MigrationName { get; set; }
        public DateTime ExecutedAt { get; set; }
    }

}
