/*
 * Provides the generic repository operations for product-to-training map rows and adds no queries
 * of its own.
 */
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;

namespace VelbeVik.Services.Training
{
    public class TrainingProductMapRepository : Repository<TrainingProductMap>
    {
        public TrainingProductMapRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork) { }
    }
}
