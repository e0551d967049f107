/*
 * Collects the benefit entries of all content items into one collection of features, each built by
 * FeatureSpecificJob.CreateFeatureList with BenefitType.Benefit and its source item. Then
 * FeatureSpecificJob.SaveInFeaturesTableAsync saves the whole collection in one call.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Feature;

namespace VelbeVik.Services.Update.JobsSpecific
{
    public class BenefitsSpecificJob
    {
        public static async Task InsertBenefitsToDatabaseAsync(List<ContentItemModel> items, IUnitOfWorkFactory unitOfWorkFactory)
        {
            var benefitsList = new Collection<Feature.Feature>();

            foreach (var item in items)
            {
                // Items whose Benefits is null are skipped. If no item has benefits, the save
                // still runs with an empty list.
                if (item.Benefits != null)
                {
                    foreach (var benefit in FeatureSpecificJob.CreateFeatureList(item.Benefits.ToList(), BenefitType.Benefit, item))
                    {
                        benefitsList.Add(benefit);
                    }
                }
            }

            await FeatureSpecificJob.SaveInFeaturesTableAsync(benefitsList.ToList());
        }
    }
}
