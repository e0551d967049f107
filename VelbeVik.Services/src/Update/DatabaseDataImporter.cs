/*
 * Copies data from registered source SQLite databases into the update-copy database by running
 * each registered import part against each source file that exists. Callers register parts and
 * source paths first. Import then opens a new source and destination connection pair for each
 * source file, hands both to every part in registration order, and disposes them before moving to
 * the next file.
 */
namespace VelbeVik.Services.Update
{
    using System.Collections.Generic;
    using System.Linq;
    using FileSystem;
    using Utilities.DataAccess;

    public class DatabaseDataImporter : IImporter
    {
        private readonly IFileSystem _fileSystem;

        private readonly ISQLiteConnectionFactory _sqliteConnectionFactory;

        private readonly List<IImportable> _importParts;

        private readonly List<string> _sourceDatabasesPaths;

        public DatabaseDataImporter(IFileSystem fileSystem, ISQLiteConnectionFactory sqLiteConnectionFactory)
        {
            _fileSystem = fileSystem;
            _sqliteConnectionFactory = sqLiteConnectionFactory;
            _importParts = new List<IImportable>();
            _sourceDatabasesPaths = new List<string>();
        }

        public void Import(bool logonStatus)
        {
            // Paths missing on disk are skipped without error. The filter is lazy, so each file's
            // existence is checked only when the loop reaches its path.
            var validDatabaseFiles = _sourceDatabasesPaths.Where(dbPath => _fileSystem.FileExists(dbPath));

            foreach (var databaseFile in validDatabaseFiles)
            {
                using (var sourceDbConnection = _sqliteConnectionFactory.GetConnection(databaseFile))
                using (var destinationDbConnection = _sqliteConnectionFactory.GetConnectionToUpdateCopy())
                {
                    foreach (var part in _importParts)
                    {
                        part.Import(sourceDbConnection, destinationDbConnection, logonStatus);
                    }
                }
            }
        }

        public void RegisterImportPart(IImportable part)
        {
            this._importParts.Add(part);
        }

        public void RegisterSourceDatabase(string dbPath)
        {
            this._sourceDatabasesPaths.Add(dbPath);
        }
    }
}
