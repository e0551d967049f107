/*
 * Supplies the four navigation entries for the LorviRio pages, each with a localized title and a
 * ContentItem whose Key names the page. Get rebuilds the list and localizes the titles on every
 * call, so the entries reflect the language in effect at that moment.
 */
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using System.Collections.Generic;

namespace VelbeVik.SubViews.Business.DataPreparation.Strategies.LorviRio
{
    public class LorviRioNavElementStrategy : IBusinessNavElementsStrategy
    {
        public IEnumerable<NavigationElement> Get()
        {
            // The first three keys come from the strategies' Key constants, so a change there
            // carries over. The fourth is a string literal, so the compiler cannot check it
            // against the key it has to match.
            return new List<NavigationElement>
            {
                new NavigationElement
                {
                    // NavigationElement.Title and ContentItem.Title are both localized from the
                    // same resource key.
                    Title = LanguageExtensions.Localize("LorviRio_ImpactOfDigitalization"),
                    ContentItem = new ContentItem  {Title = LanguageExtensions.Localize("LorviRio_ImpactOfDigitalization"), Key = LorviRioImpactOfDigitalizationDataPreparationStrategy.Key},
                },
                new NavigationElement
                {
                    Title = LanguageExtensions.Localize("LorviRio_Introducing"),
                    ContentItem = new ContentItem { Title = LanguageExtensions.Localize("LorviRio_Introducing"), Key = LorviRioIntroducingDataPreparationStrategy.Key},
                },
                new NavigationElement
                {
                    Title = LanguageExtensions.Localize("LorviRio_ElectricalDistribution"),
                    ContentItem = new ContentItem { Title = LanguageExtensions.Localize("LorviRio_ElectricalDistribution"), Key = LorviRioElectricalDistributionDataPreparationStrategy.Key},
                },
                new NavigationElement
                {
                    Title = LanguageExtensions.Localize("LorviRio_ProductsAndSolutions"),
                    ContentItem = new ContentItem { Title = LanguageExtensions.Localize("LorviRio_ProductsAndSolutions"), Key = "lorviRioProductsAndSolutions"}
                },
            };
        }
    }
}
