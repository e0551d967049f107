/*
 * Tracks and applies numbered database migrations and records each applied version as a row in the
 * migration history table. Migrations are registered by version with Add or AddRange. ApplyNeeded
 * reads the highest recorded version and runs the registered migrations above it in ascending
 * order. Every path that reads the version first makes sure the history table exists, creating it
 * through a built-in version-1 migration and caching that fact. UpdateMigrationHistory records a
 * version without running any migration.
 */
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Utilities.DataAccess;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VelbeVik.Services.DbInitializer
{
    public class MigrationManager : IMigrationManager
    {
        /// <summary>
        /// Keyed by DbVersion, so at most one migration is held per version.
        /// </summary>
        private readonly Dictionary<int, Migration> _migrations;
        private readonly ISQLiteConnectionFactory _connectionFactory;
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;

        /// <summary>
        /// Null means not checked yet. IsMigrationInitialized fills it from sqlite_master, and
        /// CreateMigrationMechanism sets it to true.
        /// </summary>
        private bool? _isMigrationInitialized;

        public MigrationManager(ISQLiteConnectionFactory sqLiteConnectionFactory, IUnitOfWorkFactory unitOfWorkFactory)
        {
            _migrations = new Dictionary<int, Migration>();
            _connectionFactory = sqLiteConnectionFactory;
            _unitOfWorkFactory = unitOfWorkFactory;

            _isMigrationInitialized = null;
        }

        public void Add(Migration migration)
        {
            // A duplicate version is ignored and the first one registered stays.
            if (!_migrations.ContainsKey(migration.DbVersion))
            {
                _migrations.Add(migration.DbVersion, migration);
            }
        }

        public void AddRange(IEnumerable<Migration> migrations)
        {
            foreach (var migration in migrations)
            {
                Add(migration);
            }
        }

        public async Task ApplyNeeded()
        {
            var currentDbVersion = await GetCurrentDbVersion();
            // Example: history maximum 3 and registered versions 2, 4 and 5 run 4 and then 5. Each
            // is recorded right after it runs, so a failure leaves the earlier ones recorded.
            var neededMigrations = Enumerable.Where(_migrations.Values, x => x.DbVersion > currentDbVersion);
            foreach (var migration in Enumerable.OrderBy(neededMigrations, x => x.DbVersion))
            {
                await Apply(migration);
            }
        }

        public async Task<bool> CheckIfMigrationNeeded()
        {
            // When the history table is missing, this returns true without creating it.
            if (!IsMigrationInitialized)
            {
                return true;
            }

            var currentDbVersion = await GetCurrentDbVersion();
            // Compares only against the highest registered version. With versions up to 5 and a
            // history maximum of 5, it returns false.
            return MaxMigrationDbVersion > currentDbVersion;
        }
        private async Task<int> GetCurrentDbVersion()
        {
            await InitializeMigrations();

            using (var uow = _unitOfWorkFactory.Create())
            {
                var repository = new Repository<MigrationHistoryItem>(uow);
                var history = await repository.GetAll();

                // An empty history gives 0.
                return history.Any() ? history.Max(x => x.DbVersion) : 0;
            }
        }

        public async Task InitializeMigrations()
        {
            if (!IsMigrationInitialized)
            {
                await CreateMigrationMechanism();
            }
        }

        public async Task UpdateMigrationHistoryToLastAddedMigration()
        {
            await UpdateMigrationHistory(MaxMigrationDbVersion);
        }

        public async Task UpdateMigrationHistory(int dbVersion)
        {
            await InitializeMigrations();
            var currentDbVersion = await GetCurrentDbVersion();

            // Moving back to a lower version throws, and the same version is a no-op.
            if (currentDbVersion > dbVersion)
            {
                throw new System.InvalidOperationException("Current Db version is greater than requested");
            }
            if (currentDbVersion == dbVersion)
            {
                return;
            }

            // Only writes a history row. This migration's action is never run.
            var migration = new Migration(dbVersion, "Db version update");
            await AddHistory(migration);
        }

        public async Task ForceApplyAllMigrations()
        {
            await InitializeMigrations();
            // Runs every registered migration in the dictionary's enumeration order, which is not
            // sorted by version, and ignores the recorded history.
            foreach (var migration in _migrations.Values)
            {
                await Apply(migration);
            }
        }

        private async Task Apply(Migration migration)
        {
            // The migration runs before its history row is written, so one that throws is not
            // recorded.
            await migration.Apply();
            await AddHistory(migration);
        }

        private async Task AddHistory(Migration migration)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repository = new Repository<MigrationHistoryItem>(uow);
                await repository.InsertOrReplace(new MigrationHistoryItem(migration));
            }
        }

        private bool CheckMigrationMechanism()
        {
            using (var connection = _connectionFactory.GetMainDatabaseConnection())
            {
                var tableName = TableInfoRetriever.GetTableName(typeof(MigrationHistoryItem));
                // The table name is passed as a parameter, and a null scalar means the table does
                // not exist.
                var query = "SELECT name FROM sqlite_master WHERE type='table' AND name=?";
                return connection.ExecuteScalar<string>(query, tableName) != null;
            }
        }

        private async Task CreateMigrationMechanism()
        {
            var migration = CreateInitMigration();

            // Going through Apply records version 1 in the history as soon as the table is
            // created.
            await Apply(migration);

            // Set only after the table creation and history insert succeed.
            IsMigrationInitialized = true;
        }

        private Migration CreateInitMigration()
        {
            return new Migration(1, "Migration mechanism initialization")
            {
                Action = new Task(() =>
                {
                    using (var uow = _unitOfWorkFactory.Create())
                    {
                        uow.AsyncConnection.GetConnection().CreateTable<MigrationHistoryItem>();
                        uow.AsyncConnection.GetConnection().Commit();
                    }
                }
                )
            };
        }

        private int MaxMigrationDbVersion
        {
            // Gives 0 when nothing is registered, so CheckIfMigrationNeeded then returns false
            // once the table exists.
            get => Enumerable.Any(_migrations) ? Enumerable.Max(_migrations, x => x.Value.DbVersion) : 0;
        }

        private bool IsMigrationInitialized
        {
            get
            {
                if (!_isMigrationInitialized.HasValue)
                {
                    _isMigrationInitialized = CheckMigrationMechanism();
                }

                return _isMigrationInitialized.Value;
            }
            set => _isMigrationInitialized = value;
        }
    }
}
