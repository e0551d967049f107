/*
 * Flattens a three-level content tree under the item keyed "lifeCycle" into one record per family
 * node. GetAll walks product lines, then their product ranges, then the families under each range,
 * all through one unit of work. It copies each family's title and description along with the
 * titles of its parent range and line.
 */
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Services.Base.UnitOfWork;

namespace VelbeVik.Services.Lifecycle
{
    public class LifecycleProductsRepository : ILifecycleProductsRepository
    {
        private readonly IUnitOfWork _unitOfWork;
        private const string RootElementKey = "lifeCycle";

        public LifecycleProductsRepository(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        public IEnumerable<LifecycleContent> GetAll()
        {
            var contentItemRepo = new ContentItem.ContentItemRepository(_unitOfWork);
            var rootElement = contentItemRepo.GetByKey<string>(RootElementKey);
            var results = new List<LifecycleContent>();
            // A missing root yields an empty list, not null.
            if (rootElement == null)
            {
                return results;
            }

            // Lines and ranges are materialized with ToList before the next nested query runs on
            // the same repository.
            var productLines = contentItemRepo.GetNonDocumentChildItems(rootElement.Key, false, true).ToList();
            foreach (var productLine in productLines)
            {
                var productRanges = contentItemRepo.GetNonDocumentChildItems(productLine.Key, false, true).ToList();

                foreach (var productRange in productRanges)
                {
                    var families = contentItemRepo.GetNonDocumentChildItems(productRange.Key, false, true);
                    foreach (var contentItem in families)
                    {
                        var lifecycleContent = MapToLifecycleContent(contentItem, productRange, productLine);
                        results.Add(lifecycleContent);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// The family's Description holds the product XML that LifecycleProductsService later
        /// parses; line and range come only from the parent titles.
        /// </summary>
        private static LifecycleContent MapToLifecycleContent(ContentItem.ContentItem family, ContentItem.ContentItem productRange, ContentItem.ContentItem productLine)
        {
            return new LifecycleContent
            {
                Family = family.Title,
                ProductLine = productLine.Title,
                ProductRange = productRange.Title,
                Content = family.Description,
            };
        }
    }
}
