/*
 * Fixes the SQLite file names for the main database and its backup copy, and declares the path
 * getters that concrete providers implement. Each database is paired with its "-wal" and "-shm"
 * names, the write-ahead log and shared-memory files SQLite keeps next to a database in WAL mode.
 */
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using SQLite;

namespace VelbeVik.Services.Utilities.DataAccess
{
    public abstract class BaseSQLiteConnectionProvider : ISQLiteConnectionProvider
    {
        /// <summary>
        /// Holds the same text as DB_NAME.
        /// </summary>
        public const string DB_FROM_OLD_APP_NAME = "abblocal.sqlite";


        public const string DB_NAME = "abblocal.sqlite";
        /// <summary>
        /// The suffixed names are built from DB_NAME, so renaming the database renames its
        /// companion files too.
        /// </summary>
        public const string DB_WAL_NAME = DB_NAME + "-wal";
        public const string DB_SHM_NAME = DB_NAME + "-shm";

        public const string DB_BACKUP_NAME = "abblocal_backup.sqlite";
        public const string DB_BACKUP_WAL_NAME = DB_BACKUP_NAME + "-wal";
        public const string DB_BACKUP_SHM_NAME = DB_BACKUP_NAME + "-shm";

        public abstract string GetDatabaseFilePath();
        public abstract string GetDatabaseWALPath();
        public abstract string GetDatabaseSharedMemoryPath();

        public abstract string GetDatabaseBackupFilePath();
        public abstract string GetDatabaseBackupWALPath();
        public abstract string GetDatabaseBackupSharedMemoryPath();

        /// <summary>
        /// This takes one of the names above. How a name maps to a full path is left to subclasses.
        /// </summary>
        protected abstract string GetDatabaseFilePath(string databaseName);

        public abstract string GetDatabaseFromOldApplicationFilePath();
    }
}
