/*
 * Builds SQL against the Tools table to select tool rows for the current platform or for a
 * product, or to fetch the single contact, campaign or FAQ entry. The platform passed to the
 * constructor becomes an app key through ToolsAppContentNameGenerator. App rows for other
 * platforms are then filtered out while the matching one is kept. Table and column names come from
 * the model, and enum values are written into the SQL as their names.
 */
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Utilities.DataAccess;

namespace VelbeVik.Services.Tools
{
    public class ToolItemRepository : Repository<ToolItem>
    {
        /// <summary>
        /// The exact ContentName of this platform's app row, for example "Android_app" when
        /// constructed with "Android".
        /// </summary>
        private readonly string _currentOsAppKey; 

        public ToolItemRepository(IUnitOfWork unitOfWork, string currentPlatform)
            : base(unitOfWork)
        {
            _currentOsAppKey = ToolsAppContentNameGenerator.GetAppContentNameForOs(currentPlatform);   
        }

        public IEnumerable<ToolItem> GetAllToolsForCurrentPlatform()
        {
            // Drops contact, campaign and internal FAQ rows and every row whose ContentName ends
            // in "app", then adds back this platform's app row. With the key "Android_app",
            // "Android_app" is kept, "Windows_app" is dropped and other tools pass. LIKE without
            // wildcards acts as an equality test, case-insensitive for ASCII in SQLite.
            var sql = string.Format(
                "SELECT * FROM {0} WHERE (({1} NOT LIKE '{2}' AND {3} NOT LIKE '{4}' AND {5} NOT LIKE '{6}' AND {7} NOT LIKE '%{8}') OR {9} LIKE '{10}')",
                TableInfoRetriever.GetTableName(typeof(ToolItem)),
                nameof(ToolItem.ContentName),
                ContentType.Contact,
                nameof(ToolItem.ContentName),
                ContentType.Campaign,
                nameof(ToolItem.ContentName),
                ContentType.InternalFAQ,
                nameof(ToolItem.ContentName),
                ToolsAppContentNameGenerator.AppTypeToolName,
                nameof(ToolItem.ContentName),
                _currentOsAppKey);

            return AsyncConnection.GetConnection().Query<ToolItem>(sql);
        }

        public IEnumerable<ToolItem> GetAllToolsForProductCid(string productCid)
        {
            // Applies the same exclusions but only to rows whose ProductCid contains the argument.
            // Here the app test sits inside the AND, so an app row must both match the product and
            // be this platform's own.
            var sql = string.Format(
                "SELECT * FROM {0} WHERE {1} LIKE ? AND ({2} NOT LIKE '{3}' AND {4} NOT LIKE '{5}' AND {6} NOT LIKE '{7}') AND ({8} NOT LIKE '%{9}' OR {10} LIKE '{11}' )",
                TableInfoRetriever.GetTableName(typeof(ToolItem)),
                nameof(ToolItem.ProductCid),
                nameof(ToolItem.ContentName),
                ContentType.Contact,
                nameof(ToolItem.ContentName),
                ContentType.InternalFAQ,
                nameof(ToolItem.ContentName),
                ContentType.Campaign,
                nameof(ToolItem.ContentName),
                ToolsAppContentNameGenerator.AppTypeToolName,
                nameof(ToolItem.ContentName),
                _currentOsAppKey);

            // Wrapping the value in % makes this a substring match, so a Cid that is part of a
            // longer one also matches; the value is bound as a parameter.
            return AsyncConnection.GetConnection().Query<ToolItem>(sql, $"%{productCid}%");
        }

        public ToolItem GetContactForCurrentLanguage()
        {
            var sql = string.Format(
                "SELECT * FROM {0} WHERE {1} LIKE '{2}'",
                TableInfoRetriever.GetTableName(typeof(ToolItem)),
                nameof(ToolItem.ContentName),
                ContentType.Contact);

            // Returns the first contact row, or null when there is none; the query itself has no
            // language condition.
            return AsyncConnection.GetConnection().Query<ToolItem>(sql).FirstOrDefault();
        }

        public ToolItem GetCampaignForCurrentLanguage()
        {
            var sql = string.Format(
                "SELECT * FROM {0} WHERE {1} LIKE '{2}'",
                TableInfoRetriever.GetTableName(typeof(ToolItem)),
                nameof(ToolItem.ContentName),
                ContentType.Campaign);

            return AsyncConnection.GetConnection().Query<ToolItem>(sql).FirstOrDefault();
        }

        public ToolItem GetInternalFAQForCurrentLanguage()
        {
            // The internal FAQ and the public FAQ share one content name and differ only in
            // IsInternal, stored as 1 or 0.
            var sql = string.Format(
                "SELECT * FROM {0} WHERE {1} LIKE '{2}' AND {3} = 1",
                TableInfoRetriever.GetTableName(typeof(ToolItem)),
                nameof(ToolItem.ContentName),
                ContentType.InternalFAQ,
                nameof(ToolItem.IsInternal));

            return AsyncConnection.GetConnection().Query<ToolItem>(sql).FirstOrDefault();
        }

        public ToolItem GetFAQForCurrentLanguage()
        {
            var sql = string.Format(
                "SELECT * FROM {0} WHERE {1} LIKE '{2}' AND {3} = 0",
                TableInfoRetriever.GetTableName(typeof(ToolItem)),
                nameof(ToolItem.ContentName),
                ContentType.InternalFAQ,
                nameof(ToolItem.IsInternal));

            return AsyncConnection.GetConnection().Query<ToolItem>(sql).FirstOrDefault();
        }
    }
}
