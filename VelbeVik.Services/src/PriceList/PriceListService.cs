/*
 * Exposes the price list by opening a unit of work for each call, wrapping it in a new
 * PriceListRepository and returning that repository's result. The unit of work is disposed as soon
 * as the method leaves its using block. Apart from the factory, no state is kept between calls.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VelbeVik.Services.Base.UnitOfWork;

namespace VelbeVik.Services.PriceList
{
    public class PriceListService : IPriceListService
    {
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;

        public PriceListService(IUnitOfWorkFactory unitOfWorkFactory)
        {
            _unitOfWorkFactory = unitOfWorkFactory;
        }

        /// <summary>
        /// Awaits the repository's parameterless GetAll, inherited from its base class, inside the
        /// using block, so the unit of work stays open until that call completes.
        /// </summary>
        public async Task<IEnumerable<PriceItem>> GetAll()
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repository = new PriceListRepository(uow);

                return await repository.GetAll();
            }
        }

        /// <summary>
        /// Passes the keyword and filter through unchanged. The repository issues its query before
        /// the using block disposes the unit of work.
        /// </summary>
        public IEnumerable<PriceItem> GetAll(string keyword, PriceListFilterDto filterDto)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repository = new PriceListRepository(uow);

                return repository.GetAll(keyword, filterDto);
            }
        }

        public IEnumerable<string> GetRanges(string keyword, PriceListFilterDto filterDto)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repository = new PriceListRepository(uow);

                return repository.GetRanges(keyword, filterDto);
            }
        }

        public IEnumerable<string> GetCodes(string keyword, PriceListFilterDto filterDto)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repository = new PriceListRepository(uow);

                return repository.GetCodes(keyword, filterDto);
            }
        }

        public IEnumerable<string> GetGroups(string keyword, PriceListFilterDto filterDto)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repository = new PriceListRepository(uow);

                return repository.GetGroups(keyword, filterDto);
            }
        }

        /// <summary>
        /// Returns null when no row has this product id; a null id is looked up as an empty string.
        /// </summary>
        public PriceItem GetPrice(string productId)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repository = new PriceListRepository(uow);

                return repository.GetPrice(productId);
            }
        }
    }
}
