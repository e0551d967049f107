/*
 * Contract for checking, applying or force-applying database migrations and recording migration
 * history, set up per platform.
 */
namespace DRAVEVIO.DRASALIN.Common.Migrations
{
    public interface IMigrationDbUpdater
    {
        void ApplyMigrations();

        void ForceApplyAllMigrations();

        void SetMigrationHistory();

        bool CheckIfMigrationNeeded();

        void Init(string currentPlatform);
    }
}
