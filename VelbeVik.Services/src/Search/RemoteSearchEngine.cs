/*
 * Online search engine. It trims the phrase, asks the resolved online searcher for one page of
 * hits, and converts them into a single "SubProducts" group wrapped in a FullTextSearchResult. The
 * engine supports paging and requires the network.
 */
using VelbeVik.Services.Pis;
using VelbeVik.Services.Utilities.Http;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using System.Threading;
using System.Threading.Tasks;

namespace VelbeVik.Services.Search
{
    public class RemoteSearchEngine : ISearchEngine
    {
        private readonly IPisOnlineSearcher _onlineSearcher;
        private const int DefaultPageSize = 100;
        public bool IsNetworkRequired { get; } = true;
        public const string SubProductGroupName = "SubProducts";

        public RemoteSearchEngine()
        {
            _onlineSearcher = Resolver.Resolve<IPisOnlineSearcher>();
        }

        public async Task<FullTextSearchResult> SearchAsync(string phrase, CancellationToken ctx)
        {
            // Without an explicit page, the search uses a DataPage built from 0 and
            // DefaultPageSize (100).
            return await SearchAsync(phrase, new DataPage(0, DefaultPageSize), ctx);
        }

        public async Task<FullTextSearchResult> SearchAsync(string phrase, DataPage page, CancellationToken ctx)
        {
            // The phrase is trimmed before it is sent, so a null phrase throws
            // NullReferenceException here.
            var result = ConvertTo(
                await _onlineSearcher.SearchPisAsync(phrase.Trim(), ctx, page));

            var fullTextResult = new FullTextSearchResult();
            fullTextResult.AddGroup(result);

            return fullTextResult;
        }

        public bool IsPagingSupported => true;

        private FullTextSearchResultGroup ConvertTo(PisSearchResult pisResult)
        {
            var grp = new FullTextSearchResultGroup
            {
                Name = SubProductGroupName
            };

            // TotalCount comes from the searcher's Count, not from the number of items added
            // below, so it can differ from Items.Count.
            grp.TotalCount = pisResult.Count;

            foreach (var subProdItem in pisResult.Items)
            {
                // A PisSearchItem has no Document, Content or Training set, so Title returns the
                // description stored through its setter. ProductFamilyName is given the Id as
                // well.
                grp.Items.Add(new PisSearchItem
                {
                    PisId = subProdItem.Id,
                    Title = subProdItem.Description,
                    ProductFamilyName = subProdItem.Id,
                    EAN = subProdItem.EAN
                });
            }

            return grp;
        }
    }
}
