/*
 * Manages a second copy of the SQLite database and its WAL file, kept next to the main one.
 * MakeDatabaseCopyForUpdate copies the main and WAL files to the backup paths and empties the
 * portfolio tables in the copy. SetUpdateCopyAsMainDatabase later copies the backup back over the
 * main file, and RemoveDatabaseCopyIfExists deletes the backup files. Both of those await Disable
 * on the unit-of-work factory before touching files and call Enable in a finally block. Every path
 * comes from the connection provider.
 */
using System;
using System.Threading.Tasks;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.FileSystem;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Utilities.DataAccess;

namespace VelbeVik.Services.DbInitializer
{
    public class DatabaseBackupManager : IDatabaseBackupManager
    {
        readonly IFileSystem _fileSystem;
        readonly IPathManager _pathManager;
        readonly IUnitOfWorkFactory _unitOfWorkFactory;
        readonly ISQLiteConnectionProvider _sqLiteConnectionProvider;

        public DatabaseBackupManager(ISQLiteConnectionProvider sqLiteConnectionProvider
                                    , IFileSystem fileSystem
                                    , IUnitOfWorkFactory unitOfWorkFactory
                                    , IPathManager pathManager)
        {
            _fileSystem = fileSystem;
            _pathManager = pathManager;
            _unitOfWorkFactory = unitOfWorkFactory;
            _sqLiteConnectionProvider = sqLiteConnectionProvider;
        }

        /// <summary>
        /// Overwrites any earlier backup, because the copy calls pass true. The WAL is copied only
        /// when it exists, and the shared-memory file is never copied.
        /// </summary>
        public void MakeDatabaseCopyForUpdate()
        {
            var databaseFilePath = _sqLiteConnectionProvider.GetDatabaseFilePath();
            var databaseWALPath = _sqLiteConnectionProvider.GetDatabaseWALPath();
            var databaseBackupFilePath = _sqLiteConnectionProvider.GetDatabaseBackupFilePath();
            var databaseBackupWALPath = _sqLiteConnectionProvider.GetDatabaseBackupWALPath();

            _fileSystem.CopyFile(databaseFilePath, databaseBackupFilePath, true);
            if (_fileSystem.FileExists(databaseWALPath))
            {
                _fileSystem.CopyFile(databaseWALPath, databaseBackupWALPath, true);
            }

            // Opens a unit of work on the copy rather than the main file, so the portfolio
            // deletions affect only the backup.
            using (var unitOfWork = _unitOfWorkFactory.CreateForUpdateCopy())
            {
                // Any failure while clearing or committing is swallowed, so the method still goes
                // on to mark the backup path.
                try
                {
                    unitOfWork.AsyncConnection.GetConnection().DeleteAll<PortfolioContent>();
                    unitOfWork.AsyncConnection.GetConnection().DeleteAll<VelbeVik.Services.Portfolio.Portfolio>();
                    unitOfWork.AsyncConnection.GetConnection().Commit();
                }
                catch { }
            }

            _pathManager.SetSkipBackup(databaseBackupFilePath);
        }

        /// <summary>
        /// Swaps the backup in as the main database: first the destination WAL and SHM are deleted,
        /// then the backup file and, if present, its WAL are copied over. Any exception is caught
        /// and the method returns normally, so callers cannot tell success from failure.
        /// </summary>
        public async Task SetUpdateCopyAsMainDatabase()
        {
            string sourcePath = _sqLiteConnectionProvider.GetDatabaseBackupFilePath();
            string sourceWALPath = _sqLiteConnectionProvider.GetDatabaseBackupWALPath();
            string destinationPath = _sqLiteConnectionProvider.GetDatabaseFilePath();
            string destinationWALPath = _sqLiteConnectionProvider.GetDatabaseWALPath();
            string destinationSHMPath = _sqLiteConnectionProvider.GetDatabaseSharedMemoryPath();

            try
            {
                await Task.Delay(1000);
                await _unitOfWorkFactory.Disable().ConfigureAwait(false);
                // Persisted in app settings around the file swap, so the flag is readable by other
                // code while the copy is in progress.
                DataAccessSettings.IsDatabaseBeingCopied = true;
                // Stale WAL and SHM files are removed first so they are not paired with the new
                // main file.
                if (_fileSystem.FileExists(destinationWALPath))
                {
                    _fileSystem.DeleteFile(destinationWALPath);
                }
                if (_fileSystem.FileExists(destinationSHMPath))
                {
                    _fileSystem.DeleteFile(destinationSHMPath);
                }
                _fileSystem.CopyFile(sourcePath, destinationPath, true);
                if (_fileSystem.FileExists(sourceWALPath))
                {
                    _fileSystem.CopyFile(sourceWALPath, destinationWALPath, true);
                }
                DataAccessSettings.IsDatabaseBeingCopied = false;

                _pathManager.SetSkipBackup(destinationPath);
                await Task.Delay(1000);

                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                // Runs on success, on the caught-exception path and on the early returns alike, so
                // the factory is never left disabled.
                _unitOfWorkFactory.Enable();
            }

        }

        /// <summary>
        /// Each of the backup main, WAL and SHM files is deleted only if it exists, so calling this
        /// with no backup present does nothing. There is no catch, so a delete failure reaches the
        /// caller after Enable runs.
        /// </summary>
        public async Task RemoveDatabaseCopyIfExists()
        {
            try
            {
                await _unitOfWorkFactory.Disable().ConfigureAwait(false);
                var databaseBackupFilePath = _sqLiteConnectionProvider.GetDatabaseBackupFilePath();
                var databaseBackupWALPath = _sqLiteConnectionProvider.GetDatabaseBackupWALPath();
                var databaseBackupSHMPath = _sqLiteConnectionProvider.GetDatabaseBackupSharedMemoryPath();
                if (_fileSystem.FileExists(databaseBackupFilePath))
                {
                    _fileSystem.DeleteFile(databaseBackupFilePath);
                }
                if (_fileSystem.FileExists(databaseBackupWALPath))
                {
                    _fileSystem.DeleteFile(databaseBackupWALPath);
                }
                if (_fileSystem.FileExists(databaseBackupSHMPath))
                {
                    _fileSystem.DeleteFile(databaseBackupSHMPath);
                }
            }
            finally
            {
                _unitOfWorkFactory.Enable();
            }
        }

    }
}
