/*
 * Supplies file paths for the local SQLite database, its write-ahead log and shared-memory files,
 * and a matching backup set with the same three files. Each public override hands a fixed file
 * name to one protected helper, which places it in the documents folder.
 */
using System;
using System.IO;
using VelbeVik.Services.Utilities.DataAccess;

namespace App1
{
    public class SQLiteConnectionProvider : BaseSQLiteConnectionProvider
    {
        public override string GetDatabaseFromOldApplicationFilePath()
        {
            return string.Empty;
        }

        public override string GetDatabaseFilePath()
        {
            return GetDatabaseFilePath("abblocal.sqlite");
        }
        /// <summary>
        /// The backup's -shm and -wal names use the same suffixes as the live database's, so each
        /// backup file pairs with its live counterpart.
        /// </summary>
        public override string GetDatabaseBackupSharedMemoryPath()
        {
            return GetDatabaseFilePath("abblocal_backup.sqlite-shm");
        }

        public override string GetDatabaseWALPath()
        {
            return GetDatabaseFilePath("abblocal.sqlite-wal");
        }

        public override string GetDatabaseSharedMemoryPath()
        {
            return GetDatabaseFilePath("abblocal.sqlite-shm");
        }

        public override string GetDatabaseBackupWALPath()
        {
            return GetDatabaseFilePath("abblocal_backup.sqlite-wal");
        }

        public override string GetDatabaseBackupFilePath()
        {
            return GetDatabaseFilePath("abblocal_backup.sqlite");
        }

        /// <summary>
        /// Every other path goes through here, so changing the folder moves the live and backup
        /// sets together; for example, "abblocal.sqlite" becomes the documents folder joined with
        /// that name.
        /// </summary>
        protected override string GetDatabaseFilePath(string databaseName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), databaseName);
        }
    }
}
