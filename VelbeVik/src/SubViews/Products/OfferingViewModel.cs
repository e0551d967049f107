/*
 * Builds the sticky-header navigation for the "myProducts" tree. GetSections keeps the root's
 * children for the current business stream. For a logged-in user whose profile filters products,
 * it stores the selected industry and relationship keys in FilteredContentKeys instead of
 * narrowing the list. CreateSubSections then drops children that are missing from those keys or
 * belong to another stream, and hands the keys on to each section.
 */
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.UserProfile;
using VelbeVik.SubViews.StickyHeader;
using Autofac.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Services.BusinessStream;

namespace VelbeVik.SubViews.Products
{
    public class OfferingViewModel : StickyHeaderViewModelBase
    {
        public OfferingViewModel()
            : base(true, true)
        {
        }

        public override string GetRootElementName()
        {
            return "myProducts";
        }

        protected override async Task ShowContent(NavigationElement element)
        {
            // The first match wins: cost information opens the contract element, and a
            // parameter-data configuration opens the product map. An element with children below
            // the first navigation level opens the contract element, and anything else opens the
            // product map. For example, a folder with children at the first level opens the
            // product map.
            var key = element.ContentItem.Type == ContentType.CostInformation ? NavigationTypeKey.ContractElement :
                      element.ContentItem.Type == ContentType.ParameterDataConfiguration ? NavigationTypeKey.ProductMap :
                      element.SubItems.Any() && CurrentNavigationLevel > NavigationLevel.FirstLvl ? NavigationTypeKey.ContractElement :
                      NavigationTypeKey.ProductMap;
            await ShowView( key, element);
        }

        protected override async Task ShowSecondLevel()
        {
            if (SelectedSection != null)
            {
                await ShowView(NavigationTypeKey.SubNavigation, SelectedSection.Element);
            }
            else
            {
                await ShowView(NavigationTypeKey.OfferingContent, Element);
            }
        }

        protected override Task<NavigationElement> CreateCustomNavigationElement()
        {
            var contentItem = new ContentItem()
            {
                Type = ContentType.Invalid
            };

            // A missing root, or a root without children, gives null, which becomes an empty list.
            // ToList also fixes the lazy filter, so the Parent loop and the element see the same
            // items.
            var subitems = (GetSections() ?? Enumerable.Empty<NavigationElement>()).ToList();
            var element = new NavigationElement(contentItem, subitems);
            subitems.ForEach(x => x.Parent = element);
            return Task.FromResult(element);
        }

        private IEnumerable<NavigationElement> GetSections()
        {
            var rootElementName = GetRootElementName();
            var rootElement = NavigationElementService.Get(rootElementName);
            var result = rootElement?.SubItems?.Where(subItem =>
                !subItem.ContentItem.BusinessStream.HasValue || 
            subItem.ContentItem.BusinessStream.Value == (int)BusinessStreamService.CurrentBusinessStream);
            var signed = Resolver.Resolve<IAuthenticationManager>().IsUserLoggedIn;
            if (!signed) return result;

            var userService = Resolver.Resolve<IUserProfileService>();
            // Only an explicit true for FilterProducts sets the keys. Otherwise
            // FilteredContentKeys keeps its current value.
            if (userService.GetCurrentProfile().FilterProducts != true) return result;

            var industryKeys = userService.GetSelectedIndustryContentKeys();
            var relationshipKeys = userService.GetSelectedRelationshipContentKeys();
                
            var allKeys = industryKeys.Concat(relationshipKeys);
            FilteredContentKeys = allKeys.ToList();
            return result;
        }

        protected override bool FilterEmptySections()
        {
            return true;
        }

        protected override List<Section> CreateSubSections(NavigationElement navigationElement)
        {
            var subSections = new List<Section>();
            foreach (var subItem in navigationElement.SubItems)
            {
                // A null FilteredContentKeys means there is no key filter. When it is set, a child
                // whose key is absent is skipped.
                if (FilteredContentKeys != null && !FilteredContentKeys.Contains(subItem.ContentKey))
                    continue;
                if (subItem.ContentItem.BusinessStream.HasValue && subItem.ContentItem.BusinessStream.Value != (int)BusinessStreamService.CurrentBusinessStream)
                {
                    continue;
                }
                // Every section receives the same list instance as this view model, not a copy.
                var section = new Section()
                {
                    Element = subItem,
                    Title = subItem.ContentItem.Title,
                    FilteredContentKeys = this.FilteredContentKeys
                };
                subSections.Add(section);
            }

            return subSections;
        }
    }
}
