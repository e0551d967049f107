/*
 * Reads the feature lines and the benefit lines of one content item from the features table. Both
 * public methods go through Get, which filters by content key and BenefitType and sorts by Order.
 */
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;

namespace VelbeVik.Services.Feature
{
    public class FeatureRepository : Repository<Feature>, IFeatureRepository
    {
        public FeatureRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        public IEnumerable<Feature> GetFeatures(string contentKey)
        {
            return Get(contentKey, BenefitType.Feature);
        }

        public IEnumerable<Feature> GetBenefits(string contentKey)
        {
            return Get(contentKey, BenefitType.Benefit);
        }

        private IEnumerable<Feature> Get(string contentKey, BenefitType benefit)
        {
            // ToList runs the query immediately on the synchronous connection. The result is
            // ordered by ascending Order and is empty when the key has no lines of that type.
            return AsyncConnection.GetConnection().Table<Feature>()
                .Where(f => f.ContentKey == contentKey && f.Benefit == benefit)
                .OrderBy(f => f.Order)
                .ToList();
        }
    }
}
