/*
 * Repository of Feature items that returns features and benefits separately for one content key.
 */
namespace VelbeVik.Services.Feature
{
    using System.Collections.Generic;
    using Base.Repository;

    public interface IFeatureRepository : IRepository<Feature>
    {
        IEnumerable<Feature> GetFeatures(string contentKey);
        IEnumerable<Feature> GetBenefits(string contentKey);
    }
}
