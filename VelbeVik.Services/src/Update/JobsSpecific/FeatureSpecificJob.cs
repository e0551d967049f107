/*
 * Rebuilds the feature table in the update copy database from content items.
 * ClearFeaturesTableAsync empties it, and InsertFeaturesToDatabaseAsync flattens each item's
 * Features strings into Feature rows and inserts them. Each call opens its own unit of work, so
 * clearing and inserting are separate operations.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Feature;

namespace VelbeVik.Services.Update.JobsSpecific
{
    public class FeatureSpecificJob : SpecificJobBase
    {
        public static async Task ClearFeaturesTableAsync()
        {
            using (var uow = _unitOfWorkFactory.CreateForUpdateCopy())
            {
                var repo = new FeatureRepository(uow);
                await repo.ClearTable();
            }
        }

        /// <summary>
        /// Returns early on null or empty input, so no unit of work is opened. Items whose Features
        /// is null are skipped. Every row built here has type BenefitType.Feature.
        /// </summary>
        public static async Task InsertFeaturesToDatabaseAsync(List<ContentItemModel> items)
        {
            if (items == null || items.Count == 0)
            {
                return;
            }

            var featuresList = new System.Collections.ObjectModel.Collection<Feature.Feature>();

            foreach (var t in items)
            {
                if (t.Features != null)
                {
                    foreach (var feature in CreateFeatureList(t.Features.ToList(), BenefitType.Feature, t))
                    {
                        featuresList.Add(feature);
                    }
                }
            }

            await SaveInFeaturesTableAsync(featuresList.ToList());
        }

        /// <summary>
        /// create feature or benefit list
        /// </summary>
        public static IEnumerable<Feature.Feature> CreateFeatureList(IReadOnlyList<string> features, BenefitType benefitType,
            ContentItem.ContentItem contentItem)
        {
            // Order is the string's position in the input list. For example, ["a","b"] gives Order
            // 0 and Order 1, and both share the item's Key as ContentKey.
            return features.Select((t, i) => new Feature.Feature
            {
                Benefit = benefitType,
                ContentKey = contentItem.Key,
                Content = t,
                Order = i
            })
            .ToList();
        }

        /// <summary>
        /// Rows are only inserted, never cleared first, so calling this twice without clearing the
        /// table duplicates them.
        /// </summary>
        public static async Task SaveInFeaturesTableAsync(List<Feature.Feature> features)
        {
            using (var uow = _unitOfWorkFactory.CreateForUpdateCopy())
            {
                var featureRepository = new FeatureRepository(uow);
                await featureRepository.InsertAll(features);
            }
        }
    }
}
