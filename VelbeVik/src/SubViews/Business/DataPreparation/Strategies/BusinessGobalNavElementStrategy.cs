/*
 * Builds the fixed list of seven navigation entries for the business section. Each entry pairs a
 * localized title with a content item that carries the same localized title and a key from
 * RootElementNames, imported here under the alias ContentItemKeys. Nothing is cached: every call
 * to Get creates new elements and content items and runs Localize again on every resource key. The
 * key chosen for each entry is what ties it to the content that gets shown for it.
 */
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using System.Collections.Generic;
using ContentItemKeys = VelbeVik.Services.Navigation.RootElementNames;

namespace VelbeVik.SubViews.Business.DataPreparation.Strategies
{
    public class BusinessGobalNavElementStrategy : IBusinessNavElementsStrategy
    {
        /// <summary>
        /// Returns a new list on each call, so a caller can reorder or change the result without
        /// affecting any later call.
        /// </summary>
        public IEnumerable<NavigationElement> Get()
        {
            // Each entry uses one resource key for both the navigation title and the content item
            // title, so the two always hold the same text. If you add an entry, keep that pairing
            // and pick a matching RootElementNames key.
            return new List<NavigationElement>
            {
                new NavigationElement
                {
                    // Compared with the US edition, this list has Mns and Telnevex Ferentino in the
                    // third and fifth places.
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
                    Title = "OurBusiness_Mns".Localize(),
                    ContentItem = new ContentItem
                    {
                        Title = "OurBusiness_Mns".Localize(),
                        Key = ContentItemKeys.OurBusinessMns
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
                    Title = "OurBusiness_TelnevexFerentino".Localize(),
                    ContentItem = new ContentItem
                    {
                        Title = "OurBusiness_TelnevexFerentino".Localize(),
                        Key = ContentItemKeys.OurBusinessTelnevex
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
