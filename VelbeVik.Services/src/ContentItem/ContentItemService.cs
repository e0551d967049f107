/*
 * Runs content queries without making callers manage data access. Each method opens a unit of work
 * from the factory, runs one ContentItemRepository query on it and disposes the unit of work on
 * return. The product and child-item queries pass whether an internal user is logged in, so
 * internal items appear only for such users.
 */
namespace VelbeVik.Services.ContentItem
{
    using System.Collections.Generic;
    using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
    using VelbeVik.Services.Authentication;
    using VelbeVik.Services.Base.UnitOfWork;

    public class ContentItemService : IContentItemService
    {
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;

        private readonly IAuthenticationManager _authenticationManager;

        /// <summary>
        /// Both dependencies are fetched from the static Resolver at construction, so they must be
        /// registered before this service is created.
        /// </summary>
        public ContentItemService()
        {
            _unitOfWorkFactory = Resolver.Resolve<IUnitOfWorkFactory>();
            _authenticationManager = Resolver.Resolve<IAuthenticationManager>();
        }

        /// <summary>
        /// This query is not filtered by the login state, unlike the other queries here.
        /// </summary>
        public IEnumerable<string> GetIAServicesContentKeys()
        {
            using (var unitOfWork = _unitOfWorkFactory.Create())
            {
                var repository = new ContentItemRepository(unitOfWork);
                return repository.GetIAServicesContentKeys();
            }
        }

        public IEnumerable<Services.ContentItem.ContentItem> GetProducts()
        {
            using (var unitOfWork = _unitOfWorkFactory.Create())
            {
                var repository = new ContentItemRepository(unitOfWork);
                return repository.GetProducts(_authenticationManager.IsInternalUserLoggedIn);
            }
        }

        public IEnumerable<Services.ContentItem.ContentItem> GetProductsPinyin()
        {
            using (var unitOfWork = _unitOfWorkFactory.Create())
            {
                var repository = new ContentItemRepository(unitOfWork);
                return repository.GetProductsPinyin(_authenticationManager.IsInternalUserLoggedIn);
            }
        }

        public IEnumerable<Services.ContentItem.ContentItem> GetNonDocumentChildItems(string parentKey, bool pinyinOrder)
        {
            using (var unitOfWork = _unitOfWorkFactory.Create())
            {
                var repository = new ContentItemRepository(unitOfWork);
                // The login state is passed explicitly, replacing the repository's default of
                // showing internal items.
                return repository.GetNonDocumentChildItems(parentKey, pinyinOrder, _authenticationManager.IsInternalUserLoggedIn);
            }
        }
    }
}
