namespace DRAVEVIO.DRASALIN.Common.Helper.Migrations
{
    using System.Threading.Tasks;

    /// <summary>
    /// Init takes the current platform name and comes before the migration calls.
    /// </summary>
    public interface IMigrationDbUpdater
    {
        Task ApplyMigrations();

        Task ForceApplyAllMigrations();

        Task SetMigrationHistory();

        Task<bool> CheckIfMigrationNeeded();

        /// <summary>
        /// Migration 1 alone (the countries, languages and their mapping that the app ships), for a new store.
        /// </summary>
        Task InitializeCountriesAndLanguages();

        /// <summary>
        /// Synchronous, unlike the migration calls.
        /// </summary>
        void Init(string currentPlatform);
    }
}
