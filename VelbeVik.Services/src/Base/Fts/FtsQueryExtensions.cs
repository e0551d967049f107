/*
 * Builds and runs SQLite full-text searches that join an entity table to its FTS table. Table
 * names come from each type's Table attribute, and the join matches the entity's first declared
 * PrimaryKey property against the FTS row's SourceId. User input goes through PrepareFtsQuery and
 * is bound as the single MATCH parameter, while the availability, business-stream and ordering
 * fragments are pasted into the SQL text. A separate helper has an FTS table optimize its index.
 */
using VelbeVik.Services.Document;
using SQLite;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace VelbeVik.Services.Base.Fts
{
    public static class FtsQueryExtensions
    {
        /// <summary>
        /// With showInternals false, only rows whose IsInternal is 0 are returned. orderBy is
        /// appended verbatim, so it must carry its own ORDER BY keyword.
        /// </summary>
        public static IEnumerable<TEntity> FtsQuery<TFtsEntity, TEntity, TEntityKey>(this SQLiteConnection connection, string userInput, bool showInternals, string orderBy = null)
                where TFtsEntity : IFtsEntity<TEntityKey>
                where TEntity : IModel<TEntityKey>
        {
            var ftsTableName = typeof(TFtsEntity).GetTypeInfo().GetCustomAttribute<TableAttribute>().Name;
            var entityTypeInfo = typeof(TEntity).GetTypeInfo();
            var entityTableName = entityTypeInfo.GetCustomAttribute<TableAttribute>().Name;
            // First throws if the entity declares no PrimaryKey property, and a type without a
            // Table attribute fails when .Name is read.
            var entityPrimaryKeyName = entityTypeInfo.DeclaredProperties.First(p => p.GetCustomAttribute<PrimaryKeyAttribute>() != null).Name;

            var showInternalsWhere = showInternals ? string.Empty : " AND et.IsInternal = 0 ";
            var query = $"SELECT * FROM \"{entityTableName}\" et, \"{ftsTableName}\" ft WHERE ft.Content MATCH ? AND et." + entityPrimaryKeyName + $" = ft.SourceId {showInternalsWhere}{orderBy}";
            var search = PrepareFtsQuery(userInput);
            var result = connection.CreateCommand(query, search).ExecuteQuery<TEntity>();

            return result;
        }

        public static IEnumerable<TEntity> FtsQuery<TFtsEntity, TEntity, TEntityKey>(this SQLiteConnection connection, string userInput, DocumentAvailabilityType availabilityType, string bussinessStreamQuery, string orderBy = null)
                where TFtsEntity : IFtsEntity<TEntityKey>
                where TEntity : IModel<TEntityKey>
        {
            var ftsTableName = typeof(TFtsEntity).GetTypeInfo().GetCustomAttribute<TableAttribute>().Name;
            var entityTypeInfo = typeof(TEntity).GetTypeInfo();
            var entityTableName = entityTypeInfo.GetCustomAttribute<TableAttribute>().Name;
            var entityPrimaryKeyName = entityTypeInfo.DeclaredProperties.First(p => p.GetCustomAttribute<PrimaryKeyAttribute>() != null).Name;

            // All adds no filter; Internal keeps rows with IsInternal = 1, and any other value
            // keeps rows with IsInternal = 0.
            var availabilityTypeWhere = availabilityType != DocumentAvailabilityType.All ? $"AND et.IsInternal = {(availabilityType == DocumentAvailabilityType.Internal ? 1 : 0)} " : string.Empty;
            // Each occurrence of BusinessStream gets the et. prefix: 'BusinessStream = 2 OR
            // BusinessStream = 5' becomes 'AND (et.BusinessStream = 2 OR et.BusinessStream = 5) '.
            // A null argument throws.
            var bussinessStreamOrderByArgument = "AND (" + bussinessStreamQuery.Replace("BusinessStream", "et.BusinessStream") + ") ";
            var query = $"SELECT * FROM \"{entityTableName}\" et, \"{ftsTableName}\" ft WHERE ft.Content MATCH ? AND et." + entityPrimaryKeyName + $" = ft.SourceId {availabilityTypeWhere}{bussinessStreamOrderByArgument}{orderBy}";
            var search = PrepareFtsQuery(userInput);
            var result = connection.CreateCommand(query, search).ExecuteQuery<TEntity>();

            return result;
        }

        public static IEnumerable<TEntity> FtsQueryFromOtherQuery<TFtsEntity, TEntity, TEntityKey>(this SQLiteConnection connection, string userInput, string query, DocumentAvailabilityType availabilityType, string bussinessStreamQuery, string orderBy = null)
            where TFtsEntity : IFtsEntity<TEntityKey>
            where TEntity : IModel<TEntityKey>
        {
            var ftsTableName = typeof(TFtsEntity).GetTypeInfo().GetCustomAttribute<TableAttribute>().Name;
            var entityTypeInfo = typeof(TEntity).GetTypeInfo();
            var entityPrimaryKeyName = entityTypeInfo.DeclaredProperties.First(p => p.GetCustomAttribute<PrimaryKeyAttribute>() != null).Name;

            var availabilityTypeWhere = availabilityType != DocumentAvailabilityType.All ? $"AND et.IsInternal = {(availabilityType == DocumentAvailabilityType.Internal ? 1 : 0)} " : string.Empty;
            var bussinessStreamOrderByArgument = "AND (" + bussinessStreamQuery.Replace("BusinessStream", "et.BusinessStream") + ") ";

            // query is inserted unquoted as the FROM source, so it may be a table name or a
            // parenthesized subquery. It must expose the primary key column and the IsInternal and
            // BusinessStream columns that the filters use.
            var queryToExecute = $"SELECT * FROM {query} et, \"{ftsTableName}\" ft WHERE ft.Content MATCH ? AND et." + entityPrimaryKeyName + $" = ft.SourceId {availabilityTypeWhere}{bussinessStreamOrderByArgument}{orderBy}";
            var search = PrepareFtsQuery(userInput);
            var result = connection.CreateCommand(queryToExecute, search).ExecuteQuery<TEntity>();

            return result;
        }

        public static int OptimizeFtsTable<TFtsEntity, TEntityKey>(this SQLiteConnection connection)
                where TFtsEntity : IFtsEntity<TEntityKey>
        {
            var ftsTableName = typeof(TFtsEntity).GetTypeInfo().GetCustomAttribute<TableAttribute>().Name;
            // SQLite's FTS 'optimize' command is issued as an insert into the table's hidden
            // column of the same name; it merges index structures and adds no row.
            var query = $"INSERT INTO {ftsTableName}({ftsTableName}) VALUES('optimize')";
            return connection.CreateCommand(query).ExecuteNonQuery();
        }

        /// <summary>
        /// Turns free text into an FTS MATCH expression. Words are lower-cased and split on spaces;
        /// 'and', 'or', '|' and 'not' become operators, and a leading '-' excludes a word. Each
        /// term becomes a quoted phrase of its single characters.
        /// </summary>
        private static string PrepareFtsQuery(string query)
        {
            var sb = new StringBuilder();
            var leadingExcluded = new StringBuilder();
            string pendingOperator = null;
            var words = query.ToLower().Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (var word in words)
            {
                if (word == "and")
                {
                    pendingOperator = " AND ";
                }
                else if (word == "|" || word == "or")
                {
                    pendingOperator = " OR ";
                }
                else if (word == "not")
                {
                    pendingOperator = " NOT ";
                }
                else
                {
                    // Operators already carry their own spaces and are only written between terms;
                    // a single space separates adjacent plain terms, which FTS then treats as an
                    // implicit AND. Excluded terms with no term before them are moved to the end.
                    var format = "\"{0}\"";
                    var wordToProcess = word;
                    if (word.StartsWith("-"))
                    {
                        wordToProcess = word.TrimStart('-');
                        pendingOperator = " NOT ";
                    }

                    // Example: 'Pump' becomes "p u m p"; a double quote inside a word is doubled
                    // so it stays literal within the phrase.
                    var phrase = string.Format(format, string.Join(" ", wordToProcess.ToCharArray()).Replace("\"", "\"\""));
                    // An exclusion with no term before it is held back and appended at the end:
                    // '-old new' gives "n e w" NOT "o l d".
                    if (sb.Length == 0 && pendingOperator == " NOT ")
                        leadingExcluded.Append(" NOT ").Append(phrase);
                    else
                        sb.Append(sb.Length > 0 ? pendingOperator ?? " " : string.Empty).Append(phrase);
                    // Reset after each term so an operator applies only to the next one; an
                    // operator at the end of the input is dropped.
                    pendingOperator = null;
                }
            }

            // Input made only of exclusions or operators produces an empty string.
            return sb.Length > 0 ? sb.Append(leadingExcluded).ToString() : string.Empty;
        }
    }
}
