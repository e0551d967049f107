/*
 * Hands out sqlite-net connections: synchronous ones to the main database, a given path and the
 * update copy, and asynchronous ones to the main and backup databases.
 */
using SQLite;

namespace VelbeVik.Services.Utilities.DataAccess
{
    public interface ISQLiteConnectionFactory
    {
        SQLiteConnection GetMainDatabaseConnection();

        SQLiteConnection GetConnection(string dbPath);

        SQLiteConnection GetConnectionToUpdateCopy();

        SQLiteAsyncConnection GetMainDatabaseAsyncConnection();

        SQLiteAsyncConnection GetBackupDatabaseAsyncConnection();
    }
}
