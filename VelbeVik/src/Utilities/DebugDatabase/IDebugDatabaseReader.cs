/*
 * Existence checks and whole-content byte reads for a database and for its backup.
 */
namespace VelbeVik.Utilities.DebugDatabase
{
    public interface IDebugDatabaseReader
    {
        bool IsBackupDatabaseExists();

        bool IsDatabaseExists();

        byte[] ReadBackupDatabase();

        byte[] ReadDatabase();
    }
}
