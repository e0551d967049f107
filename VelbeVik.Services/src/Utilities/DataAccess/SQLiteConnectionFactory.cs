/*
 * Opens sqlite-net connections to the main database or its backup copy, using paths from the
 * resolved ISQLiteConnectionProvider. Every connection is opened in serialized (FullMutex),
 * read-write, create-if-missing mode, with DateTime stored as ticks. Each also runs
 * AcceptDoubleQuotedStrings after opening. The synchronous path opens under a process-wide lock
 * with retries and switches the database to write-ahead logging.
 */
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using SQLite;

namespace VelbeVik.Services.Utilities.DataAccess
{
    public class SQLiteConnectionFactory : ISQLiteConnectionFactory
    {
        /// <summary>
        /// This is the number of open attempts GetConnection makes before it gives up.
        /// </summary>
        private const int MaxAttemps = 25;
        private static readonly object LockObject = new object();
        private readonly ISQLiteConnectionProvider _sqliteConnectionProvider;

        public SQLiteConnectionFactory()
        {
            // The path provider is taken from Resolver once, at construction, and reused for every
            // path afterwards.
            _sqliteConnectionProvider = Resolver.Resolve<ISQLiteConnectionProvider>();
        }

        public SQLiteConnection GetMainDatabaseConnection()
        {
            var dbPath = _sqliteConnectionProvider.GetDatabaseFilePath();

            return GetConnection(dbPath);
        }

        public SQLiteConnection GetConnection(string dbPath)
        {
            // The lock is static, so opens are serialized across all factory instances, not only
            // this one.
            lock (LockObject)
            {
                // A SQLiteException from opening or from enabling WAL starts the next attempt
                // immediately, with no delay in between.
                for (int i = 0; i < MaxAttemps; ++i)
                {
                    try
                    {
                        var connection =
                            new SQLiteConnection(new SQLiteConnectionString(dbPath,
                                SQLiteOpenFlags.FullMutex | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, true, postKeyAction: AcceptDoubleQuotedStrings));

                        connection.EnableWriteAheadLogging();

                        return connection;
                    }
                    catch (SQLiteException)
                    {
                        continue;
                    }
                }
            }
            // This is reached only after all 25 attempts threw SQLiteException, so callers can
            // receive null here.
            return null;
        }

        public SQLiteConnection GetConnectionToUpdateCopy()
        {
            var dbPath = _sqliteConnectionProvider.GetDatabaseBackupFilePath();
            return GetConnection(dbPath);
        }

        public SQLiteAsyncConnection GetMainDatabaseAsyncConnection()
        {
            var connection = new SQLiteAsyncConnection(new SQLiteConnectionString(_sqliteConnectionProvider.GetDatabaseFilePath(),
                            SQLiteOpenFlags.FullMutex | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, true, postKeyAction: AcceptDoubleQuotedStrings));

            connection.EnableWriteAheadLoggingAsync();

            return connection;
        }

        public SQLiteAsyncConnection GetBackupDatabaseAsyncConnection()
        {
            return new SQLiteAsyncConnection(new SQLiteConnectionString(_sqliteConnectionProvider.GetDatabaseBackupFilePath(),
                SQLiteOpenFlags.FullMutex | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, true, postKeyAction: AcceptDoubleQuotedStrings));
        }

        /// <summary>
        /// Android's SQLite reads a double-quoted string as a string literal, as the migrations' SQL
        /// writes its values; each connection opened here reads it so.
        /// </summary>
        private static void AcceptDoubleQuotedStrings(SQLiteConnection connection)
        {
            // With this set to 1, double-quoted text in INSERT, UPDATE, DELETE and SELECT
            // statements may be read as a string literal.
            SQLitePCL.raw.sqlite3_db_config(connection.Handle, SQLitePCL.raw.SQLITE_DBCONFIG_DQS_DML, 1, out _);
            // This does the same for schema statements such as CREATE TABLE and CREATE INDEX.
            SQLitePCL.raw.sqlite3_db_config(connection.Handle, SQLitePCL.raw.SQLITE_DBCONFIG_DQS_DDL, 1, out _);
        }
    }
}
