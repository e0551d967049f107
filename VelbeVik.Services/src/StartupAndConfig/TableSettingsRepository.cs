/*
 * Resolves the endpoint URL for a model type by turning the type into its table name and then
 * reading that table's row from TablesSettings.
 */
using System.Linq;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Utilities.DataAccess;

namespace VelbeVik.Services.StartupAndConfig
{
    public class TableSettingsRepository : Repository<TableSettings>, ITableSettingsRepository
    {
        public TableSettingsRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }

        public string GetUrl(System.Type modelType)
        {
            // A settings row must exist for the table. Otherwise Get yields null and reading
            // UrlEndpoint throws a NullReferenceException.
            return Get(TableInfoRetriever.GetTableName(modelType)).UrlEndpoint;
        }

        public TableSettings Get(string tableName)
        {
            // Only the value is bound as a parameter. The table name comes from the TableSettings
            // type mapping.
            string query = $"SELECT * FROM {TableInfoRetriever.GetTableName(typeof(TableSettings))} WHERE TableName = ?";
            return AsyncConnection.GetConnection().Query<TableSettings>(query, tableName).SingleOrDefault();
        }
    }
}
