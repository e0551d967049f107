using VelbeVik.Services.Base.Repository;
using System;

namespace VelbeVik.Services.StartupAndConfig
{
    /// <summary>
    /// Storage for tables settings which can be changed from server.
    /// </summary>
    public interface ITableSettingsRepository : IRepository<TableSettings>
    {
        /// <summary>
        /// Returns the server address configured for the table that stores the given model type.
        /// </summary>
        string GetUrl(Type modelType);

        TableSettings Get(string tableName);
    }
}
