/*
 * Copies the user's own portfolios and their contents from a source database into a destination
 * database, then commits.
 */
namespace VelbeVik.Services.Update
{
    using System.Collections.Generic;
    using System.Linq;

    using Services.Portfolio;

    public class PortfoliosWithContentsImporter : IImportable
    {
        public void Import(SQLite.SQLiteConnection sourceDbConnection, SQLite.SQLiteConnection destinationDbConnection, bool logonStatus)
        {
            // Predefined portfolios are always excluded. When logged out, every other portfolio is
            // taken. When logged in, only those with no UserId or a DirtyFlag above zero are
            // taken, so a portfolio with a UserId and DirtyFlag 0 is skipped.
            var allUserPortfolios = sourceDbConnection.Table<Portfolio>().Where(p => p.IsPredefined == false
                                                                                    && (logonStatus == false
                                                                                    || (p.UserId == null || p.DirtyFlag > 0)))
                                                                            .ToList();

            var eligiblePortfolios = new HashSet<string>(allUserPortfolios.Select(p => p.Gid));

            // All contents are loaded and then filtered in memory against the Gid set, so only
            // contents of the chosen portfolios are copied.
            var allPortfolioContents = sourceDbConnection.Table<PortfolioContent>()
                                                        .ToList()
                                                        .Where(pc => eligiblePortfolios.Contains(pc.PortfolioGid)).ToList();

            destinationDbConnection.InsertAll(allUserPortfolios);
            destinationDbConnection.InsertAll(allPortfolioContents);

            destinationDbConnection.Commit();
        }
    }
}
