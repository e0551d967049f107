/*
 * Returns all dashboard URL tiles by opening a unit of work, querying through a repository bound
 * to it, and disposing it.
 */
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Utilities.DataAccess;
using VelbeVik.SubViews.DashboardDynamicTiles;
using System.Collections.Generic;

namespace VelbeVik.Services.DashboardDynamicTiles
{
    public class DashboardUrlTileService : IDashboardUrlTileService
    {
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;

        public DashboardUrlTileService(IUnitOfWorkFactory unitOfWorkFactory)
        {
            _unitOfWorkFactory = unitOfWorkFactory;
        }

        public IEnumerable<DashboardUrlTile> GetDashboardUrlTiles()
        {
            // A new unit of work is created for each call and disposed when the method returns.
            // The repository query runs while it is still open.
            using (var uow = _unitOfWorkFactory.Create())
            {
                var repository = new DashboardUrlTileRepository(uow);
                return repository.GetDashboardUrlTiles();
            }
        }
    }
}
