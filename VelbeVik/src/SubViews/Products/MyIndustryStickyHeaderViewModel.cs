/*
 * Builds the sticky-header navigation for the industry tree rooted at the "myIndustry2" element.
 * CreateCustomNavigationElement wraps the industries from GetIndustries under a synthetic root.
 * GetIndustries drops the keys reported by the content item service and keeps the items that match
 * the current business stream. For a logged-in user whose profile filters products, it also keeps
 * only the selected industries. After base initialisation, each section outside the Technology
 * stream gains an all-products subsection whose AllElementsSection lazily collects the
 * parameter-data configurations two levels below the section.
 */
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Enums;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.User;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Navigation;
using System.Collections.Generic;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using VelbeVik.Services.Language;
using VelbeVik.Services.UserProfile;
using VelbeVik.Services.BusinessStream;
using VelbeVik.Services.ContentItem;
using VelbeVik.SubViews.StickyHeader;

namespace VelbeVik.SubViews.Products
{
    public class MyIndustryStickyHeaderViewModel : StickyHeaderViewModelBase
    {
        public MyIndustryStickyHeaderViewModel()
            : base(true, true)
        {
        }

        protected override async Task InitNewViewModel()
        {
            await base.InitNewViewModel();
            // AddAllProductsSection walks Sections, so it runs after the base initialisation. In
            // the Technology stream no all-products entry is added.
            if (Resolver.Resolve<IBusinessStreamService>().CurrentBusinessStream != BusinessStream.Technology)
                AddAllProductsSection();
        }
        public override string GetRootElementName()
        {
            return "myIndustry2";
        }
        protected override async Task ShowContent(NavigationElement element)
        {
            // The content type decides the view: a parameter-data configuration opens the product
            // map, a product opens its overview, and any other type opens a sub navigation.
            var key = element.ContentItem.Type == ContentType.ParameterDataConfiguration ? NavigationTypeKey.ProductMap :
                      element.ContentItem.Type == ContentType.Product ? NavigationTypeKey.Overview :
                      NavigationTypeKey.SubNavigation;
            await ShowView(key, element);
        }

        protected override async Task ShowSecondLevel()
        {
            // With a section picked, its element opens as a sub navigation. With none, the root
            // Element goes to the content view.
            if (SelectedSection != null)
            {
                await ShowView(NavigationTypeKey.SubNavigation, SelectedSection.Element);
            }
            else
            {
                await ShowView(NavigationTypeKey.Content, Element);
            }
        }

        protected override Task<NavigationElement> CreateCustomNavigationElement()
        {
            // The root's content item is only a container of Invalid type. The industries become
            // its children and get it as Parent.
            var contentItem = new ContentItem()
            {
                Type = ContentType.Invalid,
            };
            var subItems = GetIndustries();

            var element = new NavigationElement(contentItem, subItems);

            foreach (var item in subItems)
            {
                item.Parent = element;
            }

            return Task.FromResult(element);
        }

        private IEnumerable<NavigationElement> GetIndustries()
        {
            var userService = Resolver.Resolve<IUserProfileService>();
            var rootElementName = GetRootElementName();
            var rootElement = NavigationElementService.Get(rootElementName);
            if (rootElement != null)
            {
                // A null SubItems becomes an empty list. Otherwise the removal works on the root
                // element's own SubItems collection.
                var industriesWithoutIAServices = rootElement.SubItems == null ? new List<NavigationElement>() : RemoveIAServices(rootElement.SubItems);
                var subitems = GetIndustriesForCurrentStream(industriesWithoutIAServices);

                var isSigned = Resolver.Resolve<IAuthenticationManager>().IsUserLoggedIn;
                if (!isSigned) return subitems;
                var userProfile = userService.GetCurrentProfile();
                // A missing profile, or a FilterProducts value of false or null, leaves the
                // stream-filtered list as is. Only an explicit true narrows it to the industries
                // the user selected.
                if (userProfile?.FilterProducts != true) return subitems;

                var industryKeys = userService.GetSelectedIndustryContentKeys().ToList();
                return subitems.Where(item => industryKeys.Contains(item.ContentKey)).ToList();
            }

            return new List<NavigationElement>();
        }

        private void AddAllProductsSection()
        {
            if (Sections == null)
                return;

            // Every section gets one extra subsection whose element has an all-products content
            // item; its children are computed lazily by AllElementsSection.
            var title = "All_Products_Title".Localize();

            // One content item instance is shared by every all-products element built in the loop.
            var contentTem = new ContentItem { Type = ContentType.AllProducts };

            foreach (var section in Sections)
            {
                var element = new NavigationElement(contentTem)
                {
                    Description = "All_Products_Description".Localize(),
                    Parent = section.Element,
                };
                section.SubSections.Add(new AllElementsSection
                {
                    Element = element,
                    ParentElement = section.Element,
                    Title = title,
                    SubTitle = element.SubTitle
                });
            }
        }

        private IEnumerable<NavigationElement> GetIndustriesForCurrentStream(IEnumerable<NavigationElement> subItems)
        {
            // Items without a business stream are kept in every stream. Other items are kept only
            // when their value equals the current stream's integer value. A null input gives null.
            return subItems?.Where(item =>
                !item.ContentItem.BusinessStream.HasValue ||
                item.ContentItem.BusinessStream.Value == (int)BusinessStreamService.CurrentBusinessStream).ToList();
        }

        private static IEnumerable<NavigationElement> RemoveIAServices(ICollection<NavigationElement> subItems)
        {
            var contentItemService = Resolver.Resolve<IContentItemService>();
            var contentKeys = contentItemService.GetIAServicesContentKeys();
            // ToList takes a snapshot, so items can be removed from subItems while the matches are
            // enumerated.
            foreach (var item in subItems.ToList().Where(item => contentKeys.Contains(item.ContentKey)))
            {
                subItems.Remove(item);
            }

            return subItems;
        }

        public class AllElementsSection : Section
        {
            public NavigationElement ParentElement { get; set; }

            public override List<Section> SubSections
            {
                get
                {
                    // The result is cached in _subSections. Assigning through the setter replaces
                    // it, and assigning null makes the next read rebuild it.
                    if (_subSections != null)
                        return _subSections;

                    var subSections = new List<Section>();
                    if (ParentElement == null)
                    {
                        _subSections = subSections;
                        return _subSections;
                    }

                    // FillSubItems is called on the parent and on each child before their SubItems
                    // are read. Each grandchild is then turned into sections by CreateSections.
                    NavigationElementService.FillSubItems(ParentElement);
                    foreach (var subItem in ParentElement.SubItems)
                    {
                        NavigationElementService.FillSubItems(subItem);
                        var sections = subItem.SubItems.Select(CreateSections);
                        foreach (var section in sections)
                        {
                            subSections.AddRange(section);
                        }
                    }

                    // Among entries with the same content key, the first one met is kept, so an
                    // entry reached from two branches shows once. Only parameter-data
                    // configurations remain, sorted by TitlePinyin when present and otherwise by
                    // Title.
                    _subSections = subSections.DistinctBy(x => x.Element.ContentItem.Key)
                        .Where(x => x.Element.ContentItem.Type == ContentType.ParameterDataConfiguration).OrderBy(x => (x.Element.ContentItem.TitlePinyin ?? x.Element.ContentItem.Title)).ToList();
                    return _subSections;
                }
                set => _subSections = value;
            }
        }
    }
}
