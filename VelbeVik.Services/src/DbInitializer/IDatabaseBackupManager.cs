/*
 * Manages an update copy of the database: it makes the copy synchronously, then asynchronously
 * promotes it to the main database or removes it if it exists.
 */
namespace VelbeVik.Services.DbInitializer
{
    using System.Threading.Tasks;

    public interface IDatabaseBackupManager
    {
        void MakeDatabaseCopyForUpdate();
        Task SetUpdateCopyAsMainDatabase();
        Task RemoveDatabaseCopyIfExists();
    }
}
