/*
 * Offers the same two content-key queries as the feature repository, as a service.
 */
namespace VelbeVik.Services.Feature
{
    using System.Collections.Generic;

    public interface IFeatureService
    {
        IEnumerable<Feature> GetFeatures(string contentKey);
        IEnumerable<Feature> GetBenefits(string contentKey);
    }
}
