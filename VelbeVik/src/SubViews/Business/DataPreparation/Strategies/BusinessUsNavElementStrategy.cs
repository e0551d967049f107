/*
 * Builds the US edition's menu entries for the business section in a fixed order of seven. Each
 * entry pairs a localized menu title with a ContentItem whose Key links the entry to its page
 * strategy. Because every key is a RootElementNames constant, renaming a constant changes both
 * this list and the strategy that declares the same key. Only the third and fifth keys differ from
 * the global list. Nothing is cached, so changing the language and calling Get again gives titles
 * in the new language.
 */
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Language;
using System.Collections.Generic;
using VelbeVik.Services.Navigation;
using ContentItemKeys = VelbeVik.Services.Navigation.RootElementNames;

namespace VelbeVik.SubViews.Business.DataPreparation.Strategies
{
    /// <summary>
    /// Navigation entries for the US edition. The list matches the global one except that Electrify
    /// America and Consorzio take the third and fifth places.
    /// </summary>
    public class BusinessUsNavElementStrategy : IBusinessNavElementsStrategy
    {
        /// <summary>
        /// Builds a new list on every call, with localized titles, in menu order.
        /// </summary>
        public IEnumerable<NavigationElement> Get()
        {
            // Each Key must match the Key constant of a registered strategy. ElectrifyAmerica and
            // Consorzio map to the strategies in the US folder.
            return new List<NavigationElement>
            {
                new NavigationElement
                {
                    // The menu title and the content item title come from two separate Localize
                    // calls on the same resource key. When a label changes, both strings in the
                    // entry must be edited together, or the menu text and the page title will
                    // drift apart.
                    Title = "OurBusiness_Introduction".Localize(),
                    ContentItem = new ContentItem
                    {
                        Title = "OurBusiness_Introduction".Localize(),
                        Key = ContentItemKeys.OurBusinessIntroduction
                    }
                },
                new NavigationElement
                {
                    Title = "OurBusiness_GotthardBaseTunel".Localize(),
                    ContentItem = new ContentItem
                    {
                        Title = "OurBusiness_GotthardBaseTunel".Localize(),
                        Key = ContentItemKeys.OurBusinessGotthard
                    }
                },
                new NavigationElement
                {
                    Title = "OurBusiness_ElectrifyAmericaTitle".Localize(),
                    ContentItem = new ContentItem
                    {
                        Title = "OurBusiness_ElectrifyAmericaTitle".Localize(),
                        Key = ContentItemKeys.OurBusinessElectrifyAmerica
                    }
                },
                new NavigationElement
                {
                    Title = "OurBusiness_SustainableCity".Localize(),
                    ContentItem = new ContentItem
                    {
                        Title = "OurBusiness_SustainableCity".Localize(),
                        Key = ContentItemKeys.OurBusinessSustainable
                    }
                },
                new NavigationElement
                {
                    Title = "OurBusiness_ConsorzioTitle".Localize(),
                    ContentItem = new ContentItem
                    {
                        Title = "OurBusiness_ConsorzioTitle".Localize(),
                        Key = ContentItemKeys.OurBusinessConsorzio
                    }
                },
                new NavigationElement
                {
                    Title = "OurBusiness_MiniatureCircuitBreaker".Localize(),
                    ContentItem = new ContentItem
                    {
                        Title = "OurBusiness_MiniatureCircuitBreaker".Localize(),
                        Key = ContentItemKeys.OurBusinessMiniature
                    }
                },
                new NavigationElement
                {
                    Title = "OurBusiness_ValsalinDome".Localize(),
                    ContentItem = new ContentItem
                    {
                        Title = "OurBusiness_ValsalinDome".Localize(),
                        Key = ContentItemKeys.OurBusinessValsalin
                    }
                }
            };
        }
    }
}
