namespace VelbeVik.Services.DbInitializer
{
    using System.Threading.Tasks;

    public interface IDatabaseInitializer
    {
        /// <summary>
        /// branchName selects which database branch is set up or restored.
        /// </summary>
        Task Initialize(string branchName);
        Task RestoreInitialState(string branchName);

        /// <summary>
        /// Use this method if you want to make database in temporary location for sure-safe migration
        /// </summary>
        void ConfigureForTemporaryPath(string path);
    }
}
