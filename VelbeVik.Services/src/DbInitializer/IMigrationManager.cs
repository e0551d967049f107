namespace VelbeVik.Services.DbInitializer
{
    using System.Threading.Tasks;

    /// <summary>
    /// Migrations are registered with Add or AddRange before ApplyNeeded runs them.
    /// </summary>
    public interface IMigrationManager
    {
        void Add(Migration migration);
        void AddRange(System.Collections.Generic.IEnumerable<Migration> migrations);
        Task ApplyNeeded();
        /// <summary>
        /// Lets callers learn whether a migration is needed before doing the work, for example to
        /// show progress.
        /// </summary>
        Task<bool> CheckIfMigrationNeeded();

        /// <summary>
        ///     Do the first initialization ofest data with MigrationHistory table. WAGGY!
        /// </summary>
        Task InitializeMigrations();
        /// <summary>
        ///     Update migration history to say, that the latest migration is applied. Use that in case when uninitialized DB is populated with latest values. WAGGY!
        /// </summary>
        Task UpdateMigrationHistoryToLastAddedMigration();
        /// <summary>
        ///     Update migration history table. Acts directly to database. WAGGY!
        /// </summary>
        Task UpdateMigrationHistory(int dbVersion);
        /// <summary>
        /// Applies every registered migration regardless of the recorded history.
        /// </summary>
        Task ForceApplyAllMigrations();
    }
}
