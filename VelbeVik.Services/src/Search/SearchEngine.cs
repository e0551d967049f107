/*
 * LocalSearchEngine runs FullTextSearchFacade on the thread pool inside its own unit of work. It
 * takes the search flags from the user's current settings and authentication state.
 * PisSearchResult is the shape of an online search result, with a ready-made empty instance.
 */
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Pis;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Http;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VelbeVik.Services.Search
{
    using SubProductInfo = DRAVEVIO.DRASALIN.CommunicationModel.Model.PisProducts.SubProduct.Info;
    public class LocalSearchEngine : ISearchEngine
    {
        private readonly IUnitOfWorkFactory _unitOfWorkFactory = Resolver.Resolve<IUnitOfWorkFactory>();

        private readonly IUserCurrentSettings _userCurrentSettings = Resolver.Resolve<IUserCurrentSettings>();

        private readonly IAuthenticationManager _authenticationManager = Resolver.Resolve<IAuthenticationManager>();

        public async Task<FullTextSearchResult> SearchAsync(string phrase, CancellationToken ctx)
        {
            // Task.Run checks the token only before the work starts; once the search is running,
            // cancellation does not interrupt it.
            return await Task.Run(() =>
            {
                using (var uow = _unitOfWorkFactory.Create())
                {
                    // The pinyin document search is chosen when the user's country matches
                    // Countries.CN.
                    var isPinyinLanguage = LocalizationUtil.CompareToString(Countries.CN, _userCurrentSettings.Country);

                    var service = new FullTextSearchFacade(uow);

                    // Internal items are included only for an internal user, and trainings only
                    // when a user is logged in.
                    var searchResult = service.FindFullText(phrase, _authenticationManager.IsInternalUserLoggedIn, _userCurrentSettings.BusinessStream, isPinyinLanguage, _authenticationManager.IsUserLoggedIn);

                    return searchResult;
                }
            }, ctx);
        }

        public async Task<FullTextSearchResult> SearchAsync(string phrase, DataPage page, CancellationToken ctx)
        {
            // The page is ignored and the full result is always returned, which matches
            // IsPagingSupported being false.
            return await SearchAsync(phrase, ctx);
        }

        public bool IsPagingSupported => false;

        /// <summary>
        /// This property is never assigned, so it is always false.
        /// </summary>
        public bool IsNetworkRequired { get; }
    }

    public class PisSearchResult
    {
        public IEnumerable<SubProductInfo> Items { get; set; }

        public int Count { get; set; }

        /// <summary>
        /// Each access builds a new instance with an empty item sequence and a Count of 0.
        /// </summary>
        public static PisSearchResult EmptyResult => new PisSearchResult
        {
            Items = Enumerable.Empty<SubProductInfo>(),
            Count = 0
        };
    }
}
