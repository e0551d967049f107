/*
 * Turns the stored business stream client setting into the SQL condition on
 * DocumentItem.BusinessStream that the query and full-text methods append. GetBusinessStreamQuery
 * asks GetBusinessStream for the value, which reads the client setting row again on every call.
 */
namespace VelbeVik.Services.Document
{
    using DRAVEVIO.DRASALIN.Common.Enums;
    using VelbeVik.Services.Base.Repository;
    using VelbeVik.Services.Base.UnitOfWork;
    using VelbeVik.Services.ClientSettings;
    using VelbeVik.Services.Portfolio;
    using VelbeVik.Services.Utilities.DataAccess;
    using System;
    using System.Linq;

    /// <summary>
    /// Represents the built-in repository for the document items.
    /// </summary>
    public partial class DocumentItemRepository : Repository<DocumentItem>, IDocumentItemRepository
    {
        /// <summary>
        /// The Id of the client setting row that holds the business stream, taken from the
        /// ClientSettingType enum.
        /// </summary>
        private const int BusinessStreamSettingId = (int)ClientSettingType.BusinessStream;

        /// <summary>
        /// Gets business stream query string.
        /// </summary>
        /// <returns>The business stream query.</returns>
        public string GetBusinessStreamQuery()
        {
            var businessStream = this.GetBusinessStream();
            var businessStreamValue = (int)businessStream;

            // For All, rows with no BusinessStream also match; any other value matches only rows
            // with that exact number.
            if (businessStream == BusinessStream.All)
            {
                return $"({nameof(DocumentItem.BusinessStream)} IS NULL OR {nameof(DocumentItem.BusinessStream)}={businessStreamValue})";
            }
            else
            {
                return $"{nameof(DocumentItem.BusinessStream)}={businessStreamValue}";
            }
        }

        /// <summary>
        /// Retrieves BusinessStream from settings.
        /// </summary>
        /// <returns><see cref="BusinessStream"/> for the user.</returns>
        private BusinessStream GetBusinessStream()
        {
            var businessStreamSettingQuery = $"SELECT * FROM {TableInfoRetriever.GetTableName(typeof(ClientSetting))} WHERE {nameof(ClientSetting.Id)} = {BusinessStreamSettingId}";
            // SingleOrDefault gives null when the row is absent and throws if more than one row
            // has this Id.
            var businessStreamSetting = this.AsyncConnection.GetConnection().Query<ClientSetting>(businessStreamSettingQuery).SingleOrDefault();

            if (businessStreamSetting == null)
            {
                return BusinessStream.All;
            }

            // TryParse accepts a member name or a number; if parsing fails, its result is ignored
            // and the default value of BusinessStream is returned.
            Enum.TryParse(businessStreamSetting.Value, out BusinessStream userBusinessStream);

            return userBusinessStream;
        }
    }
}
