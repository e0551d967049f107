/*
 * Path lookups for the main and backup SQLite database files with their WAL and shared-memory side
 * files, plus the old application's database file.
 */
namespace VelbeVik.Services.Utilities.DataAccess
{
    public interface ISQLiteConnectionProvider
    {
        string GetDatabaseFilePath();

        string GetDatabaseWALPath();

        string GetDatabaseSharedMemoryPath();

        string GetDatabaseBackupFilePath();

        string GetDatabaseBackupWALPath();

        string GetDatabaseBackupSharedMemoryPath();

        string GetDatabaseFromOldApplicationFilePath();
    }
}
