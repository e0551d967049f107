/*
 * Returns at most 100 documents with the latest ChangedDate, limited to the stored business stream
 * and, when asked, to an availability type and a language choice. The query is built by appending
 * in a fixed order: the business stream WHERE, the availability clause, one language clause, then
 * ORDER BY and LIMIT. Each language choice becomes either a Language code literal or an
 * IsUserLanguage test.
 */
namespace VelbeVik.Services.Document
{
    using DataAccess = VelbeVik.Services.Utilities.DataAccess;
    using System.Collections.Generic;
    using VelbeVik.Services.Base.Repository;
    using VelbeVik.Services.Base.UnitOfWork;
    using VelbeVik.Services.ClientSettings;
    using VelbeVik.Services.Utilities.DataAccess;

    /// <summary>
    /// Represents the built-in repository for the document items.
    /// </summary>
    public partial class DocumentItemRepository : Repository<DocumentItem>, IDocumentItemRepository
    {
        /// <inheritdoc/>
        public IEnumerable<DocumentItem> GetMostRecentDocuments(DocumentAvailabilityType availabilityType, DocumentLanguage language,  string countryCode = null)
        {
            // There is no trailing space here; the next step supplies the spaces around WHERE.
            var query = "SELECT * FROM " + DataAccess.TableInfoRetriever.GetTableName(typeof(DocumentItem));
            // The business stream clause always opens the WHERE, so every later filter starts with
            // AND.
            query += " WHERE " + this.GetBusinessStreamQuery() + " ";

            // The two branches differ only for English: with an availability filter and the "CH"
            // country code, English means Language 'en' instead of the non-user language.
            if (availabilityType != DocumentAvailabilityType.All)
            {
                // The business stream WHERE is already in the text, so the helper yields AND. For
                // example, Internal appends "  AND IsInternal = 1".
                query += DocAvailabilityTypeQuery(query, availabilityType);

                // A language value with no case below adds no clause, so documents of every
                // language pass.
                switch (language)
                {
                    case DocumentLanguage.English:
                        // The comparison is ordinal and case-sensitive, so "ch" does not match.
                        if (countryCode != null && countryCode.Equals("CH"))
                        {
                            query += " AND  Language = 'en'";
                        }
                        else
                        {
                            // English here means any row not marked as the user language, whatever
                            // its Language code.
                            query += " AND IsUserLanguage = 0 ";
                        }

                        break;
                    case DocumentLanguage.LocalLanguage:
                        query += " AND IsUserLanguage = 1 ";
                        break;
                    case DocumentLanguage.Portuguese:
                        query += " AND Language = 'pt' ";
                        break;
                    case DocumentLanguage.Spanish:
                        query += " AND Language = 'es' ";
                        break;
                    case DocumentLanguage.SwissGerman:
                        query += " AND Language = 'dech' ";
                        break;
                    case DocumentLanguage.SwissFrench:
                        query += " AND Language = 'frch' ";
                        break;
                    case DocumentLanguage.SwissItalian:
                        query += " AND Language = 'itch' ";
                        break;
                }
            }
            else
            {
                // This switch repeats the one above, except that English always becomes
                // IsUserLanguage = 0. countryCode is read only when an availability filter is set.
                switch (language)
                {
                    case DocumentLanguage.English:
                        query += " AND IsUserLanguage = 0 ";
                        break;
                    case DocumentLanguage.LocalLanguage:
                        query += " AND IsUserLanguage = 1 ";
                        break;
                    case DocumentLanguage.Portuguese:
                        query += " AND Language = 'pt' ";
                        break;
                    case DocumentLanguage.Spanish:
                        query += " AND Language = 'es' ";
                        break;
                    case DocumentLanguage.SwissGerman:
                        query += " AND Language = 'dech' ";
                        break;
                    case DocumentLanguage.SwissFrench:
                        query += " AND Language = 'frch' ";
                        break;
                    case DocumentLanguage.SwissItalian:
                        query += " AND Language = 'itch' ";
                        break;
                }
            }

            // Only the 100 most recently changed documents are returned.
            query += " ORDER BY ChangedDate DESC LIMIT 100";

            // No placeholders are used; every inlined value is a fixed literal or the integer
            // business stream value.
            return this.AsyncConnection.GetConnection().Query<DocumentItem>(query);
        }
    }
}
